/*
 * Microphone permission popup whose OK button requests microphone access when ShouldShowRational
 * is true. Otherwise it raises OnSettingsWillOpen and opens the device settings. Both branches
 * send a press analytics event. A granted request fades the popup out and raises
 * PermissionWasGranted, and a denied one sends a denial event.
 */
using ValroBex.Core.InputSystem.Components.Interfaces;
using ValroBex.Core.Permissions;
using ValroBex.BelviFen.Analytics;

using System;

using UnityEngine;

namespace ValroBex.Core.UI.Popups
{
    /// <summary>
    /// Popup. Represents a Microphone Permission UI.
    /// </summary>
    public sealed class MicrophonePermissionPopup : Popup
    {
        #region Public Fields

        public Action OnSettingsWillOpen;

        /// <summary>
        /// Raised only from the request callback when access is granted; the settings path never
        /// raises it.
        /// </summary>
        public Action PermissionWasGranted;

        #endregion

        #region Abstract Methods Implementations

        protected override void AwakeComponent(bool isEditorMode)
        {
            base.AwakeComponent(isEditorMode);

            // Editor mode returns early, so the OK listener is added only at play time.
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
            bool shouldShowRational = PermissionHelper.ShouldShowRational(PermissionType.Microphone);
            if (shouldShowRational)
            {
                AnalyticsHelper.SendSimpleAnalyticsMessage(AnalyticsType.PermissionPopupPress, AnalyticsStepId.MicrophoneArPermission);

                PermissionHelper.RequestPermission(PermissionType.Microphone, isGranted =>
                {
                    if (isGranted)
                    {
                        // The fade starts before PermissionWasGranted is raised, so listeners run
                        // while the popup is still fading.
                        FadeOutAnimation(FADE_ANIMATION_DURATION);

                        PermissionWasGranted?.Invoke();
                    }
                    else
                    {
                        AnalyticsHelper.SendSimpleAnalyticsMessage(AnalyticsType.PermissionDenied, AnalyticsStepId.MicrophoneArPermission);
                    }
                });
            }
            else
            {
                OnSettingsWillOpen?.Invoke();

                AnalyticsHelper.SendSimpleAnalyticsMessage(AnalyticsType.PermissionPopupPress, AnalyticsStepId.MicrophoneArPermissionSettings);
                    
                PermissionHelper.OpenSettings();
            }
        }

        #endregion
    }
}
