/*
 * Lists vibration kinds, numbered implicitly from Standard 0 through Error 8.
 */
namespace ValroBex.Core.VibrationEngine
{
    public enum VibrationType
    {
        Standard = 0,
        Alert,
        Canceled,
        TryAgain,
        ImpactHeavy,
        ImpactMedium,
        ImpactLight,
        Success,
        Error
    }
}
