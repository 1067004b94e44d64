/*
 * Plays a vibration of the given type by creating a new AndroidVibrationGenerator on every call.
 */
using ValroBex.Core.VibrationEngine.Android;

namespace ValroBex.Core.VibrationEngine.Factory
{
    public static class VibrationFactory
    {
        #region PUBLIC METHODS

        public static void Play(VibrationType vibrationType)
        {
            new AndroidVibrationGenerator().Play(vibrationType);
        }
        
        #endregion
    }
}
