using ValroBex.Core.SpeechRecognition.Android;
using ValroBex.Core.SpeechRecognition.Base;
using ValroBex.Core.MutiLanguage;
using UnityEngine;

namespace ValroBex.Core.SpeechRecognition
{
    public static class SpeechRecognizerFactory
    {
        public static AbstractSpeechRecognizer SpeechRecognizerForLanguage(Language language)
        {
            AbstractSpeechRecognizer speechRecognizer = null;

            #if UNITY_ANDROID && !UNITY_EDITOR
            speechRecognizer = new GoogleCloudSpeechRecognizer(language);
            #endif
            return speechRecognizer;
        }
    }
}
