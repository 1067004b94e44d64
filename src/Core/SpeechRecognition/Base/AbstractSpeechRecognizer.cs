using ValroBex.Foundation;
using System;

namespace ValroBex.Core.SpeechRecognition.Base
{
    /// <summary>
    /// Base of the speech recognizers: recognizes the user's speech in a language and reports it through its callbacks.
    /// </summary>
    public abstract class AbstractSpeechRecognizer : IDisposable
    {
        #region Constants

        protected const string LOG_SPEECH_RECOGNITION_SUBTYPE = "Speech recognition";

        #endregion

        #region Statics

        public static readonly Error NoAudioInputError = new Error("No audio input was detected.", 1);

        public static readonly Error GenericError = new Error("The speech could not be recognized.", 2);

        #endregion

        #region Fields

        private bool _isDisposed;

        #endregion

        #region Properties

        public MutiLanguage.Language Language { get; }

        public abstract bool IsAvailable { get; }

        public virtual bool ShouldReportPartialResults { get; set; }

        public virtual Action RecognizerDidStart { get; set; }

        public virtual Action<double> RecognizerDidUpdateVolume { get; set; }

        public virtual Action<string> RecognizerDidRecognizePartial { get; set; }

        public virtual Action<string> RecognizerDidRecognizeFinal { get; set; }

        public virtual Action<Error> RecognizerDidReceiveError { get; set; }

        public virtual Action RecognizerDidEnd { get; set; }

        #endregion

        #region Constructors

        protected AbstractSpeechRecognizer(MutiLanguage.Language language)
        {
            Language = language;
            DebugHelper.Log($"{GetType().Name} created for language {language}.", LOG_SPEECH_RECOGNITION_SUBTYPE);
        }

        #endregion

        #region Public Methods

        public abstract void StartRecognition();

        public abstract void StopRecognition();

        public abstract void CancelRecognition();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Maps an error of the native recognizer to one of the recognizer errors.
        /// </summary>
        protected virtual Error MapError(string message, int code)
        {
            return new Error(message, code);
        }

        protected virtual void Dispose(bool shouldDisposeManaged)
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            DebugHelper.Log($"{GetType().Name} disposed.", LOG_SPEECH_RECOGNITION_SUBTYPE);
        }

        #endregion
    }
}
