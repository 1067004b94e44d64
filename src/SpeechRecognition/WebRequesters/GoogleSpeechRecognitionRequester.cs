/*
 * Sends the collected audio to the Google Cloud speech REST endpoint as JSON with the audio
 * base64-encoded, and returns the first transcript in title case. The URL carries the app key; no
 * headers are set.
 */
using System;
using System.Collections.Generic;
using ValroBex.Foundation;
using ValroBex.Foundation.Extensions;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;

namespace ValroBex.SpeechRecognition.WebRequesters
{
    public sealed class GoogleSpeechRecognitionRequester : AbstractWebRequester
    {
        /// <summary>
        /// Taken from the GOOGLE_SPEECH_URL environment variable when set; the app key is appended
        /// directly to it.
        /// </summary>
        static readonly string BASE_URL = System.Environment.GetEnvironmentVariable("GOOGLE_SPEECH_URL") ?? "https://speech.googleapis.com/v1/speech:recognize?key=";


        public GoogleSpeechRecognitionRequester(Language language, SpeechRecognitionCredentials credential) : base(
            language, credential)
        {
        }

        protected override string _url => $"{BASE_URL}{Credential.AppKey}";

        /// <summary>
        /// A reply without a results key, such as an empty object when nothing was recognized,
        /// counts as an error.
        /// </summary>
        protected override bool IsResponseEmpty(string rawResponse) { return !rawResponse.Contains("results"); }

        protected override void SetupWebRequestHeaders(ref UnityWebRequest unityWebRequest)
        {
        }

        protected override byte[] GetDataToUpload(List<byte> audioDataToRecognize)
        {
            var speechContexts = new JObject
            {
                {"phrases", new JArray(ExpectedOutputs)}
            };

            // LINEAR16 is 16-bit PCM; sampleRateHertz must match the audio, and ExpectedOutputs go
            // in as phrases that steer the recognizer.
            var configJson = new JObject
            {
                {"encoding", "LINEAR16"},
                {"languageCode", Language.GetCode()},
                {"sampleRateHertz", SamplingRate},
                {"speechContexts", speechContexts}
            };

            var audioJson = new JObject
            {
                {"content", Convert.ToBase64String(audioDataToRecognize.ToArray())}
            };

            var json = new JObject
            {
                {"config", configJson},
                {"audio", audioJson}
            };

            return System.Text.Encoding.UTF8.GetBytes(json.ToString());
        }

        protected override string ParseSuccessResponse(string rawMessage)
        {
            var jsonObject = JObject.Parse(rawMessage);
            // Only the first alternative of the first result is used; later results are dropped.
            var text = jsonObject["results"][0]["alternatives"][0]["transcript"].ToString();
            text = text.TitleCase();
            return text;
        }

        /// <summary>
        /// Code 0 with the raw body as the message.
        /// </summary>
        protected override Error ParseErrorResponse(string rawMessage) { return new Error(rawMessage, 0); }
    }
}
