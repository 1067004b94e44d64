/*
 * Sends the raw PCM bytes unchanged to the Nuance dictation servlet, with language and audio
 * format in headers, and takes the first line of the plain-text reply as the result.
 */
using System.Collections.Generic;
using ValroBex.Foundation;
using UnityEngine.Networking;

namespace ValroBex.SpeechRecognition.WebRequesters
{
    public sealed class NuanceSpeechRecognitionRequester : AbstractWebRequester
    {
        /// <summary>
        /// Taken from the NUANCE_ASR_URL environment variable when set; both credentials follow as
        /// query parameters.
        /// </summary>
        static readonly string BASE_URL = System.Environment.GetEnvironmentVariable("NUANCE_ASR_URL") ?? "https://dictation.nuancemobility.net/NMDPAsrCmdServlet/dictation?";


        public NuanceSpeechRecognitionRequester(Language language, SpeechRecognitionCredentials credential) : base(
            language, credential)
        {
        }

        protected override string _url => $"{BASE_URL}appId={Credential.AppId}&appKey={Credential.AppKey}";

        protected override bool IsResponseEmpty(string rawResponse) { return string.IsNullOrEmpty(rawResponse); }

        protected override void SetupWebRequestHeaders(ref UnityWebRequest unityWebRequest)
        {
            var isoLanguageTag = Language.GetISOTagName();

            unityWebRequest.SetRequestHeader("Accept-Language", isoLanguageTag);
            unityWebRequest.SetRequestHeader("Content-Language", isoLanguageTag);
            unityWebRequest.SetRequestHeader("Accept-Topic", "Dictation");
            unityWebRequest.SetRequestHeader("Accept", "text/plain");
            // With SamplingRate 16000 this reads audio/x-wav;codec=pcm;bit=16;rate=16000.
            unityWebRequest.SetRequestHeader("Content-Type",
                $"audio/x-wav;codec=pcm;bit=16;rate={SamplingRate}");
        }

        protected override byte[] GetDataToUpload(List<byte> audioDataToRecognize) { return audioDataToRecognize.ToArray(); }

        protected override string ParseSuccessResponse(string successResponse)
        {
            // "\n"[0] is the newline char; a reply "hello world\nhello word" yields "hello world".
            var resultsData = successResponse.Split("\n"[0]);
            return resultsData[0];
        }

        protected override Error ParseErrorResponse(string errorResponse) { return new Error(errorResponse, 0); }
    }
}
