/*
 * Contract for a speech backend: Start opens a session, Recognize feeds audio chunks, Stop ends it
 * and Cancel abandons it, and text, errors and request start and end come back through the events.
 */
using System;
using System.Collections.Generic;
using ValroBex.Foundation;

namespace ValroBex.SpeechRecognition
{
    public interface ISpeechRecognitionRequester
    {
        Language Language { get; set; }
        int SamplingRate { get; set; }
        List<string> ExpectedOutputs { get; set; }
        SpeechRecognitionCredentials Credential { get; set; }

        bool IsStarted { get; }
        bool IsRunning { get; } // Being processed or not
        bool IsCanceled { get; }

        event Action OnStart;
        /// <summary>
        /// The bool tells whether the text is final; the web requesters shown always pass true.
        /// </summary>
        event Action<string, bool> OnResult;
        event Action OnEnd;
        event Action<Error> OnError;

        void Start();
        void Stop();
        void Recognize(byte[] audioData);
        void Cancel();
    }
}
