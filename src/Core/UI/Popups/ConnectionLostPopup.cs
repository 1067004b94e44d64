/*
 * Connection-lost popup whose OK button does not close it but plays a retry animation. The button
 * and cross line fade out, then the dimmed wifi waves fade in one after another for five loops
 * before both come back. Closing through FadeOutAnimation stops this animation and resets the
 * waves, so the next display starts from the plain layout.
 */
using ValroBex.Core.InputSystem.Components.Interfaces;
using ValroBex.Core.InputSystem.Components.UI;

using DG.Tweening;

using Sirenix.OdinInspector;

using System;

namespace ValroBex.Core.UI.Popups
{
    public sealed class ConnectionLostPopup : Popup
    {
        #region Constants

        private const string EDITOR_INTERNET_POPUP_GROUP_NAME = "Connection Lost Popup";

        #endregion

        #region Serialized Fields

        [FoldoutGroup(EDITOR_INTERNET_POPUP_GROUP_NAME, -1)]
        public UIImage[] WifiWaves;

        [FoldoutGroup(EDITOR_INTERNET_POPUP_GROUP_NAME, -1)]
        public UIImage ImageCrossLine;

        #endregion

        #region Reference

        private Sequence _sequence;

        #endregion

        #region Abstract Methods Implementations

        protected override void StartComponent()
        {
            base.StartComponent();

            ButtonOK.OnClickInteractable.AddListener(HandleWifiLogoAnimation);
        }

        public override Tween FadeOutAnimation(Action completionCallback = null)
        {
            // Passed to the base fade-out in place of the caller's callback, which it invokes
            // last, after the reset.
            Action callback = () =>
            {
                _sequence.Kill();

                foreach (UIImage wifiWave in WifiWaves)
                {
                    wifiWave.Alpha = 1.0f;
                }

                ButtonOK.FadeInAnimation();
                ImageCrossLine.FadeInAnimation();

                completionCallback?.Invoke();
            };

            return base.FadeOutAnimation(callback);
        }

        #endregion

        #region Events Handling

        private void HandleWifiLogoAnimation(IInteractable button)
        {
            ButtonOK.FadeOutAnimation();
            ImageCrossLine.FadeOutAnimation();

            foreach (UIImage wifiWave in WifiWaves)
            {
                wifiWave.Alpha = 0.5f;
            }

            // Needs at least three entries in WifiWaves; the first wave uses the default fade
            // duration and the next two use 0.3 seconds each.
            _sequence = DOTween.Sequence();

            _sequence.Append(WifiWaves[0].FadeInAnimation());
            _sequence.Append(WifiWaves[1].FadeInAnimation(0.3f));
            _sequence.Append(WifiWaves[2].FadeInAnimation(0.3f));

            // SetLoops(5) plays the three fades five times in all; OnComplete fires once, after
            // the last loop.
            _sequence.SetLoops(5).OnComplete(() =>
            {
                ButtonOK.FadeInAnimation();
                ImageCrossLine.FadeInAnimation();
            });
        }

        #endregion
    }
}
