/*
 * Button-based bubble that shows an output's mother-language and target-language text, with an
 * optional feedback image, emoji and thinking-dots animation. At runtime start it caches layout
 * elements, clears its content, adds press-scale feedback and subscribes to the phonetic setting
 * event, and it unsubscribes when destroyed. Show decides from the output's text whether to fade
 * in or out, and SetOutputDataComponent fills the labels with phonetic, right-aligned Arabic or
 * plain text according to user settings. ShowThinkingDots and HideThinkingDots start or stop the
 * dots and remove the text and emoji elements from layout or return them to it.
 */
using ValroBex.Core.Factory;
using ValroBex.Core.InputSystem.Components.UI.Selectables;
using ValroBex.Core.Localization;
using ValroBex.Core.Models.Output;
using ValroBex.Core.MutiLanguage;
using ValroBex.AR;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

namespace ValroBex.AR.UI
{
    public class SpeechBubble : UIButton
    {
        [FoldoutGroup("SpeechBubble")]
        [SerializeField]
        private ValroBex.Core.InputSystem.Components.UI.UILabel _labelTarget;
        public ValroBex.Core.InputSystem.Components.UI.UILabel LabelTarget => _labelTarget;

        [FoldoutGroup("SpeechBubble")]
        [CanBeNull]
        [SerializeField]
        private ValroBex.Core.InputSystem.Components.UI.UILabel _labelMother;
        [CanBeNull] public ValroBex.Core.InputSystem.Components.UI.UILabel LabelMother => _labelMother;

        [FoldoutGroup("SpeechBubble")]
        [CanBeNull]
        [SerializeField]
        private ValroBex.Core.InputSystem.Components.UI.UIImage _imageFeedback;
        [CanBeNull] public ValroBex.Core.InputSystem.Components.UI.UIImage ImageFeedback => _imageFeedback;

        [FoldoutGroup("SpeechBubble")]
        [CanBeNull]
        [SerializeField]
        private ValroBex.Core.InputSystem.Components.UI.UIImage _imageEmoji;
        [CanBeNull] public ValroBex.Core.InputSystem.Components.UI.UIImage ImageEmoji => _imageEmoji;

        /// <summary>
        /// Last output applied by SetOutputDataComponent; ShowPhonetics re-renders from it when the
        /// phonetic setting changes.
        /// </summary>
        [CanBeNull] public OutputDataComponent CurrentOutputDataComponent;

        [FoldoutGroup("SpeechBubble")]
        [CanBeNull] public ThinkingDotsController ThinkingDotsController;

        [HideInInspector] public bool IsValid = true;


        /// <summary>
        /// Cached in StartComponent and left null when the related label or emoji is absent, which
        /// is why the thinking-dot methods check them before toggling ignoreLayout.
        /// </summary>
        private LayoutElement _motherTextLayoutElement;
        private LayoutElement _targetTextLayoutElement;
        private LayoutElement _imageEmojiLayoutElement;

        protected override void StartComponent(bool isEditorMode)
        {
            base.StartComponent(isEditorMode);
            if (isEditorMode)
            {
                return;
            }
            // The emoji's layout element sits on its parent, not on the image itself.
            _imageEmojiLayoutElement = ImageEmoji?.gameObject.transform.parent.GetComponent<LayoutElement>();
            _motherTextLayoutElement = LabelMother?.GetComponent<LayoutElement>();
            _targetTextLayoutElement = LabelTarget?.GetComponent<LayoutElement>();

            // The bubble starts empty: blank labels, the feedback image faded out instantly with
            // zero duration, and no emoji sprite.
            LabelTarget.Text = string.Empty;
            LabelMother?.SetText(string.Empty);
            ImageFeedback?.FadeOutAnimation(0);
            ImageEmoji?.SetSprite(null);

            // Pressing scales the bubble to 105% over 0.2 s, and releasing returns it to
            // OriginalScale over the same time.
            OnDownInteractable.AddListener((button) =>
            {
                ScaleAnimation(new Vector3(1.05f, 1.05f, 1.05f), 0.2f);
            });

            OnUpInteractable.AddListener((button) =>
            {
                ScaleAnimation(OriginalScale, 0.2f);
            });

            // Static event subscription; the matching removal in DestroyComponent keeps the event
            // from calling into a destroyed bubble.
            UserSettingsHelper.ShowPhonetic += ShowPhonetics;
        }

        protected override void DestroyComponent()
        {
            base.DestroyComponent();
            UserSettingsHelper.ShowPhonetic -= ShowPhonetics;
        }

        /// <summary>
        /// An output with neither text counts as empty. The bubble then fades out first and applies
        /// the new data only when the fade ends, so the old text stays visible during the fade, or
        /// it applies the data at once when not animated. Otherwise the data is applied first and
        /// the bubble then fades in over 0.2 s.
        /// </summary>
        public void Show(OutputDataComponent outputDataComponent, bool animated = true)
        {
            const float defaultFadeAnimationDuration = 0.2f;
            if (string.IsNullOrEmpty(outputDataComponent.OutputTextTarget) && string.IsNullOrEmpty(outputDataComponent.OutputTextMother))
            {
                if (animated)
                {
                    this.FadeOutAnimation(defaultFadeAnimationDuration, () => SetOutputDataComponent(outputDataComponent));
                }
                else
                {
                    SetOutputDataComponent(outputDataComponent);
                }
            }
            else
            {
                SetOutputDataComponent(outputDataComponent);
                if (animated)
                {
                    this.FadeInAnimation(defaultFadeAnimationDuration);
                }
            }
        }

        /// <summary>
        /// Clears the target text and takes the text and emoji out of layout so the dots stand
        /// alone; HideThinkingDots undoes the layout change but does not restore the cleared text.
        /// </summary>
        public virtual void ShowThinkingDots()
        {
            _labelTarget.Text = string.Empty;
            ThinkingDotsController?.PlayAnimation();

            if (_imageEmojiLayoutElement != null)
                _imageEmojiLayoutElement.ignoreLayout = true;
            if (_motherTextLayoutElement != null)
                _motherTextLayoutElement.ignoreLayout = true;
            // Unity object truthiness, which is false for a null or destroyed component.
            if (_targetTextLayoutElement)
                _targetTextLayoutElement.ignoreLayout = true;
        }

        public virtual void HideThinkingDots()
        {
            ThinkingDotsController?.StopAnimation();

            if (_imageEmojiLayoutElement != null) 
                _imageEmojiLayoutElement.ignoreLayout = false;
            if (_motherTextLayoutElement != null)
                _motherTextLayoutElement.ignoreLayout = false;
            if (_targetTextLayoutElement)
                _targetTextLayoutElement.ignoreLayout = false;
        }

        /// <summary>
        /// Forwards to the dots controller's ChangeColor and does nothing when there is no
        /// controller.
        /// </summary>
        public void PlayBlueAnimation()
        {
            ThinkingDotsController?.ChangeColor();
        }

        private void SetOutputDataComponent(OutputDataComponent outputDataComponent)
        {
            CurrentOutputDataComponent = outputDataComponent;
            // Empty text deactivates that label's object rather than showing a blank line.
            if (string.IsNullOrEmpty(outputDataComponent.OutputTextMother))
            {
                LabelMother?.gameObject.SetActive(false);
            }
            else
            {
                LabelMother?.gameObject.SetActive(true);
                LabelMother?.SetText(outputDataComponent.OutputTextMother);
            }

            //Target language text
            if (string.IsNullOrEmpty(outputDataComponent.OutputTextTarget))
            {
                LabelTarget?.gameObject.SetActive(false);
            }
            else
            {
                LabelTarget?.gameObject.SetActive(true);

                //check arabic and phonetic
                if (UserSettingsHelper.UsePhonetic)
                {
                    LabelTarget?.SetText(outputDataComponent.OutputPhoneticTextTarget);
                    LabelTarget.Alignment = TextAnchor.MiddleLeft;
                }
                else
                {
                    if (UserSettingsHelper.TargetLanguage == Language.Arabic)
                    {
                        LabelTarget.Alignment = TextAnchor.MiddleRight;
                        // Arabic text is passed through ArabicFixer before display and is
                        // right-aligned.
                        LabelTarget?.SetText(ArabicFixer.Fix(outputDataComponent.OutputTextTarget, true, true));
                    }
                    else
                    {
                        LabelTarget?.SetText(outputDataComponent.OutputTextTarget);
                    }
                }
            }
        }

        /// <summary>
        /// Handler for the ShowPhonetic event. It re-renders only when an output is stored and the
        /// target label currently has text, so an empty bubble or one showing thinking dots is left
        /// as it is.
        /// </summary>
        private void ShowPhonetics()
        {
            if (CurrentOutputDataComponent != null && !string.IsNullOrEmpty(LabelTarget.Text))
            {
                SetOutputDataComponent(CurrentOutputDataComponent);
            }
        }
    }
}
