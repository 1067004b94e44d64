/*
 * Sends text as an HTTP POST to a remote text-to-speech endpoint and hands the returned WAV audio
 * back through an operation object. Synthesize builds the request URL from the credentials and
 * language code, starts the request and returns the operation at once. When the request finishes,
 * its completion callback raises either OnError or OnCompleted on that operation, then disposes
 * the request. Handlers attached after completion receive nothing.
 */
using System;
using ValroBex.Foundation;
using UnityEngine;
using UnityEngine.Networking;

namespace ValroBex.SpeechSynthesizing
{
    public sealed class NuanceSpeechSynthesizer : ISpeechSynthesizer
    {
        #region Public Member Variables

        public string AppId;
        public string AppKey;

        #endregion

        #region Private Member Variables

        private UnityWebRequest _unityWebRequest;

        /// <summary>
        /// The object returned to callers keeps the request so that Cancel can abort it. Its
        /// Execute methods let the enclosing synthesizer raise the events from outside.
        /// </summary>
        private class NuanceSpeechSynthesisAsyncOperation : ISpeechSynthesisAsyncOperation
        {
            public event Action<AudioClip> OnCompleted;
            public event Action<string> OnError;

            internal UnityWebRequest UnityWebRequest;

            public void Cancel()
            {
                UnityWebRequest.Abort();
            }

            internal void ExecuteOnCompleted(AudioClip audioClip)
            {
                // With no handler attached, the result is dropped rather than invoking a null
                // delegate.
                if (OnCompleted == null)
                    return;
                OnCompleted(audioClip);
            }

            internal void ExecuteOnError(string errorMessage)
            {
                if (OnError == null)
                    return;
                OnError(errorMessage);
            }
        }

        #endregion

        #region Private Member Variables

        /// <summary>
        /// Read once on first use of the type; a set environment variable replaces the built-in
        /// endpoint.
        /// </summary>
        private static readonly string BASE_URL = System.Environment.GetEnvironmentVariable("NUANCE_TTS_URL") ?? "https://tts.nuancemobility.net:443/NMDPTTSCmdServlet/tts";

        #endregion

        #region Public Methods

        public NuanceSpeechSynthesizer(string appId, string appKey)
        {
            AppId = appId;
            AppKey = appKey;
        }

        public ISpeechSynthesisAsyncOperation Synthesize(string textToSynthesize, Language language)
        {
            var synthesizeRequestOperation = new NuanceSpeechSynthesisAsyncOperation();

            // The audio-clip download handler decodes the response body as WAV, while the method
            // and upload handler below turn the request into a POST carrying the text as raw
            // UTF-8.
            var unityWebRequest = UnityWebRequestMultimedia.GetAudioClip(GetUrlForLanguage(language), AudioType.WAV);
            unityWebRequest.method = "POST";
            unityWebRequest.SetRequestHeader("Content-Type", "text/plain; charset=utf-8");
            unityWebRequest.SetRequestHeader("Accept", "audio/x-wav");
            unityWebRequest.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(textToSynthesize));

            synthesizeRequestOperation.UnityWebRequest = unityWebRequest;

            var webRequestAsyncOperation = unityWebRequest.SendWebRequest();
            webRequestAsyncOperation.completed += operation =>
            {
                // HTTP error statuses and network failures both report the request's error text;
                // only a successful response is decoded into an AudioClip.
                if (synthesizeRequestOperation.UnityWebRequest.isHttpError || synthesizeRequestOperation.UnityWebRequest.isNetworkError)
                {
                    synthesizeRequestOperation.ExecuteOnError(synthesizeRequestOperation.UnityWebRequest.error);
                }
                else
                {
                    synthesizeRequestOperation.ExecuteOnCompleted(DownloadHandlerAudioClip.GetContent(synthesizeRequestOperation.UnityWebRequest));
                }

                // Runs after whichever event fired, so handlers finish before the request is
                // released.
                synthesizeRequestOperation.UnityWebRequest.Dispose();
            };

            return synthesizeRequestOperation;
        }

        #endregion

        #region Private Methods

        private string GetUrlForLanguage(Language language)
        {
            // For example, appId A, appKey K and a language whose code is xx give
            // BASE_URL?appId=A&appKey=K&ttsLang=xx, with the values inserted as given.
            return string.Format("{0}?appId={1}&appKey={2}&ttsLang={3}", BASE_URL, AppId, AppKey, language.GetCode());
        }

        #endregion
    }
}
