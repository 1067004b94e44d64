/*
 * Exception for a requested voice name that is not supported; the string constructor puts the name
 * into the message, and the parameterless one keeps the default message.
 */
using ValroBex.Core.MutiLanguage;
using ValroBex.Core.MutiLanguage.Exceptions;

using System;

namespace ValroBex.Core.SpeechSynthesizer.Exceptions
{
    public class VoiceNameNotSupportedException : Exception
    {
        #region Public Methods

        public VoiceNameNotSupportedException() : base()
        { }

        public VoiceNameNotSupportedException(string voiceName) : base($"Voice name ({voiceName}) not supported. Please check supported names.")
        { }

        #endregion
    }
}
