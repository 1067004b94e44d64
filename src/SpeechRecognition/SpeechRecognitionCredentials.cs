/*
 * Value pair the web requesters put in request URLs; Google uses only AppKey.
 */
namespace ValroBex.SpeechRecognition
{
    public struct SpeechRecognitionCredentials
    {
        public string AppId;
        public string AppKey;
        
        public SpeechRecognitionCredentials(string appId, string appKey)
        {
            AppId = appId;
            AppKey = appKey;
        }
    }
}
