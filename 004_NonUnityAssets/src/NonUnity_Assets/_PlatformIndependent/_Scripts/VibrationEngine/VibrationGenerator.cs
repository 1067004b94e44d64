namespace ValroBex.Core.VibrationEngine
{
    using UnityEngine;
    public class VibrationGenerator
    {
        public virtual void Play(VibrationType vibrationType)
        {
            DebugHelper.Log($"Playing vibration of type {vibrationType}", "Vibration");
        }
    }
}
