/*
 * Selects a male or female voice for speech synthesis.
 */
namespace ValroBex.Core.SpeechSynthesizer
{
    public enum VoiceGenre
    {
        Male,
        Female
    }
}
