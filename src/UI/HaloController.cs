using ValroBex.Core;
using ValroBex.Core.InputSystem.Components.UI;
using UnityEngine;
using DebugHelper = ValroBex.Foundation.DebugHelper;

namespace ValroBex.UI
{
    /// <summary>
    /// A halo that pulses periodically around what it is attached to, to draw the user's attention.
    /// </summary>
    public class HaloController : UIView
    {
        [SerializeField]
        private float _pulseDuration = 1f;

        private TimingHandler _timingHandlerPulse;

        protected override void AwakeComponent(bool isEditorMode)
        {
            base.AwakeComponent(isEditorMode);
            if (isEditorMode)
            {
                return;
            }

            Alpha = 0;
        }

        public void StartAnimationsPeriodically(float interval)
        {
            StopAnimation();
            DebugHelper.Log($"Halo pulsing every {interval} seconds.", "Halo");
            _timingHandlerPulse = TimingHandler.CallPeriodically(interval, PlayAnimation);
        }

        public void StopAnimation()
        {
            _timingHandlerPulse?.Dispose();
            _timingHandlerPulse = null;
            StopScaleAnimation();
            Alpha = 0;
        }

        private void PlayAnimation()
        {
            ScaleLocal = Vector3.zero;
            Alpha = 1;
            ScaleAnimation(OriginalScale, _pulseDuration);
            FadeAnimation(0, _pulseDuration);
        }

        protected override void DestroyComponent(bool isEditorMode)
        {
            base.DestroyComponent(isEditorMode);
            _timingHandlerPulse?.Dispose();
        }
    }
}
