/*
 * Speech bubble variant that hides both text labels by alpha while the thinking dots play and
 * restores them afterwards. It also turns off the background layout group's width control during
 * the dots and turns it back on when they are hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValroBex.AR.UI
{
    public sealed class AssistantSpeechBubble : SpeechBubble
    {
        private VerticalLayoutGroup _backgroundVertialLayoutGroup;

        protected override void AwakeComponent(bool isEditorMode)
        {
            base.AwakeComponent(isEditorMode);
            if (isEditorMode)
                return;

            // Looked up only at runtime, after the editor-mode return, so the thinking-dot
            // overrides expect a VerticalLayoutGroup somewhere under this object.
            _backgroundVertialLayoutGroup = GetComponentInChildren<VerticalLayoutGroup>();
        }

        public override void ShowThinkingDots()
        {
            base.ShowThinkingDots();

            LabelMother.Alpha = 0;
            LabelTarget.Alpha = 0;
            _backgroundVertialLayoutGroup.childControlWidth = false;
        }

        public override void HideThinkingDots()
        {
            base.HideThinkingDots();

            LabelMother.Alpha = 1;
            LabelTarget.Alpha = 1;
            _backgroundVertialLayoutGroup.childControlWidth = true;
        }
    }
}
