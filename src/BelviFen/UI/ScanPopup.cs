/*
 * Popup that is fully visible from startup and fades itself out over 0.5 s when its continue
 * button is clicked, with no other effect.
 */
using DG.Tweening;
using UnityEngine;
using ValroBex.Core.InputSystem.Components.Interfaces;
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.InputSystem.Components.UI.Selectables;

namespace ValroBex.BelviFen.UI
{
    public sealed class ScanPopup : UIView
    {
        #region Members

        public UIButton ButtonContinue;
        
        #endregion
        
        #region Unity API

        protected override void AwakeComponent(bool isEditorMode)
        {
            base.AwakeComponent(isEditorMode);

            if (isEditorMode)
                return;
            
            ButtonContinue.OnClickInteractable.AddListener(HandleContinueClick);

            // Opaque at start, unlike FreeExperiencePopup, which starts at alpha 0.
            Alpha = 1;
        }

        private void HandleContinueClick(IInteractable button)
        {
            FadeOutAnimation(0.5f);
        }

        #endregion
    }
}
