/*
 * Drives a Unity Light from the AR session's light estimate. The Light is cached in
 * AwakeComponent, and StartComponent subscribes to the session's frame event, which copies the
 * estimated ambient intensity and color temperature onto it.
 */
using ValroBex.Core;
using UnityEngine;

namespace ValroBex.AR.Platform
{
    [RequireComponent(typeof(Light))]
    public sealed class ARLight : BaseMonoBehaviour
    {
        private Light _light;

        protected override void AwakeComponent()
        {
            base.AwakeComponent();
            _light = GetComponent<Light>();
        }

        protected override void StartComponent()
        {
            base.StartComponent();
            // ARSessionManager.Instance.ARSession must already exist by the time StartComponent
            // runs.
            ARSessionManager.Instance.ARSession.OnFrameUpdated += HandleOnFrameUpdated;
        }

        private void HandleOnFrameUpdated()
        {
            _light.intensity = ARSessionManager.Instance.ARSession.ArLightEstimate.AmbientIntesity;
            _light.colorTemperature = ARSessionManager.Instance.ARSession.ArLightEstimate.AmbientColorTemperature;
        }
    }
}
