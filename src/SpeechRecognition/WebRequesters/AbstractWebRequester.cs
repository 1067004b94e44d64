/*
 * Base for HTTP recognizers: chunks passed to Recognize collect in one byte list from Start on,
 * and Stop uploads the whole list in a single POST whose URL, headers, body and reply parsing come
 * from the subclass. Only the request stored in the field reports: a new Stop aborts the previous
 * request, and its completion handler then skips the result. IsRunning covers the time a request
 * is in flight, and Cancel suppresses reporting until the next Start.
 */
using System;
using System.Collections.Generic;
using ValroBex.Foundation;
using UnityEngine.Networking;

namespace ValroBex.SpeechRecognition.WebRequesters
{
    public abstract class AbstractWebRequester : ISpeechRecognitionRequester
    {
        /// <summary>
        /// Stays 8000 unless the caller sets it; SpeechRecognizer sets it to the recorder's rate.
        /// </summary>
        public int SamplingRate { get; set; } = 8000;
        private List<byte> _audioDataToRecognize = new List<byte>();
        private UnityWebRequest _unityWebRequest;

        public AbstractWebRequester(Language language, SpeechRecognitionCredentials credential)
        {
            Language = language;
            Credential = credential;
        }

        protected abstract string _url { get; }
        public event Action OnStart;
        public event Action<string, bool> OnResult;
        public event Action OnEnd;
        public event Action<Error> OnError;

        public Language Language { get; set; }
        public bool IsStarted { get; private set; }
        public bool IsRunning { get; private set; }
        public bool IsCanceled { get; private set; }
        public List<string> ExpectedOutputs { get; set; }
        public SpeechRecognitionCredentials Credential { get; set; }

        public void Start()
        {
            // Stop never clears the list, so this is what keeps one session's audio out of the
            // next upload.
            _audioDataToRecognize = new List<byte>();

            IsCanceled = false;
            IsStarted = true;
        }

        public void Recognize(byte[] audioData) { _audioDataToRecognize.AddRange(audioData); }

        public void Stop()
        {
            // A second Stop lands here too, since the first one cleared IsStarted, and so cancels
            // the request in flight.
            if (!IsStarted)
            {
                Cancel();
                return;
            }

            DebugHelper.Log("Abstract requester stop");

            IsRunning = true;
            IsStarted = false;

            OnStart?.Invoke();

            //Kill last request if it's still running
            if (_unityWebRequest != null)
                _unityWebRequest.Abort();

            //Create a new request every time
            _unityWebRequest = new UnityWebRequest(_url, "POST");
            // Headers are set before the upload handler is attached.
            SetupWebRequestHeaders(ref _unityWebRequest);
            _unityWebRequest.uploadHandler = new UploadHandlerRaw(GetDataToUpload(_audioDataToRecognize));
            _unityWebRequest.downloadHandler = new DownloadHandlerBuffer();
            // UnityWebRequest takes the timeout in seconds.
            _unityWebRequest.timeout = 25;

            // The local copy is what the handler captures, so it can compare its own request with
            // whatever the field holds later.
            var request = _unityWebRequest;
            UnityWebRequestAsyncOperation webRequestAsyncOperation = request.SendWebRequest();

            DebugHelper.Log("Abstract requester send web request");
            webRequestAsyncOperation.completed += operation =>
            {
                //A request replaced by a newer one was aborted: only the newer one reports
                var isCurrent = request == _unityWebRequest;
                if (isCurrent)
                {
                    IsRunning = false;
                    _unityWebRequest = null;
                }
                DebugHelper.Log("Abstract web requester isCanceled" + IsCanceled);
                if (!IsCanceled && isCurrent)
                {
                    // An HTTP or network error, or a body the subclass calls empty, goes to
                    // ParseErrorResponse with the body text.
                    if (request.isHttpError || request.isNetworkError ||
                        IsResponseEmpty(request.downloadHandler.text))
                    {
                        var error = ParseErrorResponse(request.downloadHandler.text);
                        OnError?.Invoke(error);
                    }
                    else
                    {
                        var text = ParseSuccessResponse(request.downloadHandler.text);
                        OnResult?.Invoke(text, true);
                    }
                }

                // Every completed request is disposed and raises OnEnd, including superseded and
                // cancelled ones.
                request.Dispose();
                OnEnd?.Invoke();
            };
        }

        public void Cancel()
        {
            IsCanceled = true;

            // Only a request in flight is aborted; errors from Abort or Dispose are swallowed.
            if (IsRunning)
            {
                try
                {
                    _unityWebRequest?.Abort();
                    _unityWebRequest?.Dispose();
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// The subclass supplies emptiness check, headers, body and parsing; Stop calls them in the
        /// order headers, body, then one parser.
        /// </summary>
        protected abstract bool IsResponseEmpty(string rawResponse);
        protected abstract void SetupWebRequestHeaders(ref UnityWebRequest unityWebRequest);
        protected abstract byte[] GetDataToUpload(List<byte> audioDataToRecognize);
        protected abstract string ParseSuccessResponse(string rawMessage);
        protected abstract Error ParseErrorResponse(string rawMessage);
    }
}
