/*
 * Popup with a single continue button that starts hidden. When the button is clicked, the popup
 * fades out and pauses the session through the UnitySessionManager singleton, passing 403 with the
 * lesson id and type from the stored LessonNotAvailable value.
 */
using ValroBex.Core.Factory;
using ValroBex.Core.InputSystem.Components.Interfaces;
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.InputSystem.Components.UI.Selectables;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ValroBex.BelviFen.UI
{
    public sealed class FreeExperiencePopup : UIView
    {
        #region Members

        public UIButton ButtonContinue;
        
        /// <summary>
        /// Must be assigned before the continue button is clicked, since the handler reads its
        /// LessonId and LessonType.
        /// </summary>
        [HideInInspector]
        public ValroBex.BelviFen.Lesson.LessonFactory.LessonNotAvailable Exeption;
        
        #endregion
        
        #region Unity API

        protected override void AwakeComponent(bool isEditorMode)
        {
            base.AwakeComponent(isEditorMode);

            if (isEditorMode)
                return;
            
            ButtonContinue.OnClickInteractable.AddListener(HandleContinueClick);

            Alpha = 0;
        }

        #endregion
        
        #region Implementation

        private void HandleContinueClick(IInteractable button)
        {
            FadeOutAnimation(0.5f);
            AutoMonoSingleton<UnitySessionManager>.Instance.PauseSession(403, Exeption.LessonId, Exeption.LessonType);
        }

        #endregion
    }
}
