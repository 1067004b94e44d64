/*
 * Base class for voice recorders. The public Start and Stop methods log the concrete type, then
 * hand off to the subclass's StartVoiceRecorder and StopVoiceRecorder hooks. Subclasses raise the
 * error, audio-data and volume events.
 */
using System;
using ValroBex.Foundation;

namespace ValroBex.Recording
{
    public abstract class AbstractVoiceRecorder
    {
        protected const string LOG_TYPE_NAME = "Voice Recorder";

        public abstract event Action<string> OnRecorderDidReceivedError;
        public abstract event Action<byte[], float> OnRecorderDidUpdateAudioData;
        public abstract event Action<float> OnAudioRecorderDidUpdateVolume;

        public abstract int SampleRate { get; }


        /// <summary>
        /// Logs first and then starts, so the log line appears even if the subclass hook throws.
        /// </summary>
        public void Start()
        {
            DebugHelper.Log(string.Format("{0} start.", GetType()), LOG_TYPE_NAME);

            StartVoiceRecorder();
        }

        public void Stop()
        {
            DebugHelper.Log(string.Format("{0} stop.", GetType()), LOG_TYPE_NAME);

            StopVoiceRecorder();
        }

        protected abstract void StartVoiceRecorder();


        protected abstract void StopVoiceRecorder();
    }
}
