/*
 * A base vibration player that only logs the requested type through DebugHelper; Play is virtual
 * for subclasses.
 */
namespace ValroBex.Core.VibrationEngine
{
    using UnityEngine;
    using ValroBex.Foundation;
    public class VibrationGenerator
    {
        public virtual void Play(VibrationType vibrationType)
        {
            DebugHelper.Log($"Playing vibration of type {vibrationType}", "Vibration");
        }
    }
}
