/*
 * Speech recognition backed by a Java NuanceSpeechRecognizer, created with the current activity,
 * the language's ISO tag name and a callback proxy. Handler setters store each handler on both the
 * base class and the proxy. The proxy invokes handlers directly on whichever thread Java calls it
 * from, with no switch to Unity's main thread. Start, stop and cancel call the Java methods of
 * those names.
 */
using ValroBex.Core.Android.Helpers;
using ValroBex.Core.MutiLanguage;
using ValroBex.Core.SpeechRecognition.Base;
using System;
using UnityEngine;
using Error = ValroBex.Foundation.Error;

namespace ValroBex.Core.SpeechRecognition.Android
{
    public sealed class NuanceSpeechRecognizer : AbstractSpeechRecognizer
    {
        private const string NUANCE_SPEECH_RECOGNIZER_CLASS_NAME = "com.valrobex.speechrecognition.NuanceSpeechRecognizer";
        private const string CALLBACK_CLASS_NAME = "com.valrobex.speechrecognition.NuanceSpeechRecognizer$SpeechRecognizerCallback";

        private AndroidJavaObject _androidJavaObject;
        private SpeechRecognitionCallback _speechRecognitionCallback;

        public NuanceSpeechRecognizer(Language language) : base(language)
        {
            AndroidJavaObject unityActivity = AndroidHelper.GetCurrentActivity();
            _speechRecognitionCallback = new SpeechRecognitionCallback();
            // Unlike the cloud recognizer, the language crosses to Java as GetISOTagName rather
            // than GetCode.
            _androidJavaObject = new AndroidJavaObject(NUANCE_SPEECH_RECOGNIZER_CLASS_NAME, unityActivity, language.GetISOTagName(), _speechRecognitionCallback);
        }

        /// <summary>
        /// Reported as available without any check.
        /// </summary>
        public override bool IsAvailable => true;

        public override bool ShouldReportPartialResults
        {
            set
            {
                // Written to the Java object and stored in the base, so both hold the same value.
                _androidJavaObject.Set("shouldReportPartialResults", value);
                base.ShouldReportPartialResults = value;
            }
        }

        public override Action RecognizerDidStart
        {
            set
            {
                // Replaces any earlier start handler on the proxy; only one is kept.
                _speechRecognitionCallback.DidStartCallback = value;
                base.RecognizerDidStart = value;
            }
        }

        public override Action<double> RecognizerDidUpdateVolume
        {
            set
            {
                _speechRecognitionCallback.DidUpdateVolumeCallback = value;
                base.RecognizerDidUpdateVolume = value;
            }
        }

        public override Action<string> RecognizerDidRecognizePartial
        {
            set
            {
                _speechRecognitionCallback.DidRecognizePartial = value;
                base.RecognizerDidRecognizePartial = value;
            }
        }

        public override Action<string> RecognizerDidRecognizeFinal
        {
            set
            {
                _speechRecognitionCallback.DidRecognizeFinal = value;
                base.RecognizerDidRecognizeFinal = value;
            }
        }

        public override Action<Error> RecognizerDidReceiveError
        {
            set
            {
                // The wrapper builds an Error straight from the Java message and code, without
                // passing through MapError. It then reads RecognizerDidReceiveError through the
                // inherited getter at call time, which yields the handler passed to the base
                // setter below.
                _speechRecognitionCallback.DidReceiveError = (errorMessage, errorCode) =>
                {
                    Error error = new Error(errorMessage, errorCode);
                    RecognizerDidReceiveError?.Invoke(error);
                };
                base.RecognizerDidReceiveError = value;
            }
        }

        public override Action RecognizerDidEnd
        {
            set
            {
                _speechRecognitionCallback.DidFinish = value;
                base.RecognizerDidEnd = value;
            }
        }

        public override void StartRecognition()
        {
            _androidJavaObject.Call("start");
        }

        public override void StopRecognition()
        {
            _androidJavaObject.Call("stop");
        }

        public override void CancelRecognition()
        {
            _androidJavaObject.Call("cancel");
        }

        protected override Error MapError(string message, int code)
        {
            // Codes 1 and 2 both become NoAudioInputError; any other code, for example 3 or 0,
            // becomes GenericError, and the message is ignored.
            switch (code)
            {
                case 1:
                case 2:
                    return AbstractSpeechRecognizer.NoAudioInputError;

                default:
                    return AbstractSpeechRecognizer.GenericError;

            }
        }

        /// <summary>
        /// Implements the Java SpeechRecognizerCallback interface; its method names and parameter
        /// types must match what Java calls.
        /// </summary>
        private sealed class SpeechRecognitionCallback : AndroidJavaProxy
        {
            /// <summary>
            /// Each field stays null until the outer setter assigns it, and while null the matching
            /// callback does nothing.
            /// </summary>
            public Action DidStartCallback;
            public Action<double> DidUpdateVolumeCallback;
            public Action<string> DidRecognizePartial;
            public Action<string> DidRecognizeFinal;
            public Action<string, int> DidReceiveError;
            public Action DidFinish;

            public SpeechRecognitionCallback() : base(CALLBACK_CLASS_NAME)
            {
            }

            /// <summary>
            /// The handler runs on the calling Java thread, unlike the cloud recognizer's proxy,
            /// which queues it with Task.RunInMainThread.
            /// </summary>
            public void onStart()
            {
                DidStartCallback?.Invoke();
            }

            /// <summary>
            /// Volume already arrives as a double, so it passes through unchanged.
            /// </summary>
            public void onUpdateVolume(double volume)
            {
                DidUpdateVolumeCallback?.Invoke(volume);
            }

            public void onPartialRecognition(string recognizedText)
            {
                DidRecognizePartial?.Invoke(recognizedText);
            }

            public void onFinalRecognition(string recognizedText)
            {
                DidRecognizeFinal?.Invoke(recognizedText);
            }

            public void onError(string errorMessage, int errorCode)
            {
                DidReceiveError?.Invoke(errorMessage, errorCode);
            }

            public void onFinish()
            {
                DidFinish?.Invoke();
            }
        }
    }
}
