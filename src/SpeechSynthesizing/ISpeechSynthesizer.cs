/*
 * Defines the contract for starting speech synthesis of text in a language.
 */
using ValroBex.Foundation;

namespace ValroBex.SpeechSynthesizing
{
    public interface ISpeechSynthesizer
    {
        ISpeechSynthesisAsyncOperation Synthesize(string textToSynthesize, Language language);
    }
}
