/*
 * Camera permission popup. Its OK button asks the system for camera access, or it sends the user
 * to the device settings when the helper says the rationale should not be shown. Each branch
 * records a press analytics event, and a granted request fades the popup out.
 */
using ValroBex.Core.InputSystem.Components.Interfaces;
using ValroBex.Core.Permissions;
using ValroBex.BelviFen.Analytics;

using System;

namespace ValroBex.Core.UI.Popups
{
    /// <summary>
    /// Popup. Represents a Camera Permission UI.
    /// </summary>
    public sealed class CameraPermissionPopup : Popup
    {
        #region Public Fields

        public Action OnSettingsWillOpen;

        #endregion

        #region Abstract Methods Implementations

        protected override void AwakeComponent(bool isEditorMode)
        {
            base.AwakeComponent(isEditorMode);

            // In editor mode the listener is not registered, so only play-mode clicks reach
            // HandleButtonOkClick.
            if (isEditorMode)
            {
                return;
            }

            ButtonOK.OnClickInteractable.AddListener(HandleButtonOkClick);
        }

        #endregion

        #region Button Event Handlers

        private void HandleButtonOkClick(IInteractable buttonOk)
        {
            bool shouldShowRational = PermissionHelper.ShouldShowRational(PermissionType.Camera);
           
            if (shouldShowRational)
            {
                AnalyticsHelper.SendSimpleAnalyticsMessage(AnalyticsType.PermissionPopupPress, AnalyticsStepId.CameraArPermission);

                PermissionHelper.RequestPermission(PermissionType.Camera, isGranted =>
                {
                    // A denied request leaves the popup on screen and only records the denial, so
                    // the user can press OK again.
                    if (isGranted)
                    {
                        FadeOutAnimation(FADE_ANIMATION_DURATION);
                    }
                    else
                    {
                        AnalyticsHelper.SendSimpleAnalyticsMessage(AnalyticsType.PermissionDenied, AnalyticsStepId.CameraArPermission);
                    }
                });
            }
            else
            {
                // Raised before the settings screen opens, so subscribers can react first.
                OnSettingsWillOpen?.Invoke();

                AnalyticsHelper.SendSimpleAnalyticsMessage(AnalyticsType.PermissionPopupPress, AnalyticsStepId.CameraArPermissionSettings);

                PermissionHelper.OpenSettings();
            }
        }

        #endregion
    }
}
