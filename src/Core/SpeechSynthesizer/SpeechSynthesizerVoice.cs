using ValroBex.Core.SpeechSynthesizer.Exceptions;
using ValroBex.Core.MutiLanguage;
using ValroBex.Core.MutiLanguage.Exceptions;

using System.Collections.Generic;

using UnityEngine;

namespace ValroBex.Core.SpeechSynthesizer
{
    public class SpeechSynthesizerVoice
    {
        #region Public Fields

        public string Name;

        /// <summary>
        /// Starts true, so any voice not explicitly set to false counts as its language's default
        /// in VoiceForLanguage.
        /// </summary>
        public bool IsDefault = true;

        public Language Language;

        public VoiceGenre VoiceGenre;

        public bool IsSSMLSupported;

        #endregion

        #region Statics

        /// <summary>
        /// Queries the voices for the specified language and returns its default voice. If the language is not supported, it throws LanguageNotSupportedException. 
        /// </summary>
        /// <param name="language">Language.</param>
        public static SpeechSynthesizerVoice VoiceForLanguage(Language language, List<SpeechSynthesizerVoice> supportedVoices)
        {
            // Find returns the first match in list order, so when several voices are default for
            // one language, the earliest one wins.
            SpeechSynthesizerVoice foundVoice = supportedVoices.Find(voice =>
            {
                return voice.Language == language && voice.IsDefault;
            });

            if (foundVoice == null)
            {
                throw new LanguageNotSupportedException(language);
            }

            return foundVoice;
        }

        /// <summary>
        /// Queries the voices for the specified voiceName and returns it. If the voiceName is not supported, it throws VoiceNameNotSupportedException. 
        /// </summary>
        /// <param name="voiceName">Voice name.</param>
        public static SpeechSynthesizerVoice VoiceForName(string voiceName, List<SpeechSynthesizerVoice> supportedVoices)
        {
            // String equality here is exact and case-sensitive; the first voice with that name in
            // list order is returned.
            SpeechSynthesizerVoice foundVoice = supportedVoices.Find(voice =>
            {
                return voice.Name == voiceName;
            });

            if (foundVoice == null)
            {
                throw new VoiceNameNotSupportedException(voiceName);
            }

            return foundVoice;
        }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            return $"Voice ({Name} - {Language} - {VoiceGenre} - supports SSML {IsSSMLSupported} - is default {IsDefault})";
        }

        #endregion
    }
}
