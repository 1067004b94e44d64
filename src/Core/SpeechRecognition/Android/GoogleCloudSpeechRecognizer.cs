/*
 * Speech recognition backed by a Java GoogleCloudSpeechRecognizer object, created with the current
 * activity, the language code and a callback proxy. Each handler setter stores the handler both in
 * the base class and on the proxy. The proxy relays every Java callback through
 * Task.RunInMainThread. Start, stop and cancel map to the Java voice-recorder methods, and
 * disposing calls shutDownSpeech before the base cleanup.
 */
using ValroBex.Core.MutiLanguage;
using ValroBex.Core.SpeechRecognition.Base;
using System;
using UnityEngine;

using U3D.Threading;
using U3D.Threading.Tasks;
using ValroBex.Core.Android.Helpers;
using Error = ValroBex.Foundation.Error;

namespace ValroBex.Core.SpeechRecognition.Android
{
    public sealed class GoogleCloudSpeechRecognizer : AbstractSpeechRecognizer
    {
        private const string GOOGLE_CLOUD_SPEECH_RECOGNIZER_CLASS_NAME = "com.valrobex.googlecloudspeechrecognition.GoogleCloudSpeechRecognizer";
        private const string CALLBACK_CLASS_NAME = "com.valrobex.googlecloudspeechrecognition.GoogleCloudSpeechRecognizer$CloudSpeechCallbackInterface";

        private AndroidJavaObject _androidJavaObject;
        private GoogleCloudSpeechRecognitionCallback _cloudSpeechRecognitionCallback;

        public GoogleCloudSpeechRecognizer(Language language) : base(language)
        {
            // The dispatcher is initialized before the Java recognizer exists, so it is set up
            // before any callback can arrive.
            Dispatcher.Initialize();
            AndroidJavaObject unityActivity = AndroidHelper.GetCurrentActivity();
            _cloudSpeechRecognitionCallback = new GoogleCloudSpeechRecognitionCallback();
            // The proxy must exist first because the Java constructor receives it. Handlers are
            // read from the proxy's fields only when callbacks fire, so they can be assigned at
            // any time afterwards.
            _androidJavaObject = new AndroidJavaObject(GOOGLE_CLOUD_SPEECH_RECOGNIZER_CLASS_NAME, unityActivity, language.GetCode(), _cloudSpeechRecognitionCallback);
        }

        /// <summary>
        /// Always reports available; no check of the device or network is made.
        /// </summary>
        public override bool IsAvailable => true;

        public override bool ShouldReportPartialResults
        {
            set
            {
                _androidJavaObject.Set("shouldReportPartialResults", value);
                base.ShouldReportPartialResults = value;
            }
        }

        public override Action<string> RecognizerDidRecognizeFinal
        {
            set
            {
                // Assigning replaces the proxy's previous handler, so only one final-result
                // handler is active at a time.
                _cloudSpeechRecognitionCallback.DidRecognizeFinal = value;
                base.RecognizerDidRecognizeFinal = value;
            }
        }

        public override Action<string> RecognizerDidRecognizePartial
        {
            set
            {
                _cloudSpeechRecognitionCallback.DidRecognizePartial = value;
                base.RecognizerDidRecognizePartial = value;
            }
        }

        public override Action RecognizerDidEnd
        {
            set
            {
                _cloudSpeechRecognitionCallback.DidCompleteRecognition = value;
                base.RecognizerDidEnd = value;
            }
        }

        public override Action<Error> RecognizerDidReceiveError
        {
            set
            {
                // The proxy gets a wrapper rather than the handler itself. The wrapper maps the
                // raw Java message and code through MapError, then reads RecognizerDidReceiveError
                // through the inherited getter at call time. That getter yields the handler passed
                // to the base setter below. For example, an error with code 501 reaches the
                // handler as NoAudioInputError.
                _cloudSpeechRecognitionCallback.DidReceiveError = (errorMessage, errorCode) =>
                {
                    Error error = MapError(errorMessage, errorCode);
                    RecognizerDidReceiveError?.Invoke(error);
                };
                base.RecognizerDidReceiveError = value;
            }
        }

        public override Action RecognizerDidStart
        {
            set
            {
                _cloudSpeechRecognitionCallback.DidStartRecognition = value;
                base.RecognizerDidStart = value;
            }
        }

        public override Action<double> RecognizerDidUpdateVolume
        {
            set
            {
                _cloudSpeechRecognitionCallback.DidUpdateVolume = value;
                base.RecognizerDidUpdateVolume = value;
            }
        }

        public override void StartRecognition()
        {
            _androidJavaObject.Call("startVoiceRecorder");
        }

        public override void StopRecognition()
        {
            _androidJavaObject.Call("stopVoiceRecorder");
        }

        public override void CancelRecognition()
        {
            _androidJavaObject.Call("cancelVoiceRecorder");
        }
        
        protected override Error MapError(string message, int code)
        {
            // Code 501 becomes NoAudioInputError, and every other code, for example 500 or 0,
            // becomes GenericError; the message is not used.
            return code == 501 ? AbstractSpeechRecognizer.NoAudioInputError : AbstractSpeechRecognizer.GenericError;
        }

        protected override void Dispose(bool shouldDisposeManaged)
        {
            // The Java recognizer is shut down whatever shouldDisposeManaged is, and before the
            // base class disposes its own state.
            _androidJavaObject.Call("shutDownSpeech");
            base.Dispose(shouldDisposeManaged);
        }

        /// <summary>
        /// Implements the Java CloudSpeechCallbackInterface; Java calls these lower-case methods by
        /// name, so their names and parameter types must match that interface.
        /// </summary>
        private sealed class GoogleCloudSpeechRecognitionCallback : AndroidJavaProxy
        {
            /// <summary>
            /// Each field holds at most one handler and stays null until the outer class's matching
            /// setter runs; a null field makes that callback do nothing.
            /// </summary>
            public Action<string> DidRecognizeFinal;
            public Action<string> DidRecognizePartial;
            public Action DidCompleteRecognition;
            public Action<string, int> DidReceiveError;
            public Action DidStartRecognition;
            public Action<double> DidUpdateVolume;

            public GoogleCloudSpeechRecognitionCallback() : base(CALLBACK_CLASS_NAME)
            {
            }

            public void onFinalSpeechRecognized(string finalRecognizedText)
            {
                // The field is read inside the queued action, so the handler in place when the
                // action runs is the one called, not the one present when Java called back.
                Task.RunInMainThread(() =>
                {
                    DidRecognizeFinal?.Invoke(finalRecognizedText);
                });

            }

            public void onCompleted()
            {
                Task.RunInMainThread(() =>
                {
                    DidCompleteRecognition?.Invoke();
                });
            }

            public void onError(string errorMessage, int errorCode)
            {
                Task.RunInMainThread(() =>
                {
                    DidReceiveError?.Invoke(errorMessage, errorCode);
                });
            }

            public void onRecognitionStart()
            {
                Task.RunInMainThread(() =>
                {
                    DidStartRecognition?.Invoke();
                });
            }

            public void onPartialSpeechRecognized(string partiallyRecognizedText)
            {
                Task.RunInMainThread(() =>
                {
                    DidRecognizePartial?.Invoke(partiallyRecognizedText);
                });
            }

            public void onVolumeUpdated(float volume)
            {
                Task.RunInMainThread(() =>
                {
                    // The float volume from Java is widened to double for the handler.
                    DidUpdateVolume?.Invoke(volume);
                });
            }
        }
    }
}
