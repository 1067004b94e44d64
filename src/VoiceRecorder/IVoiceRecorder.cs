/*
 * Declares a recorder contract with start/stop control, a sample rate, and events for errors,
 * captured audio bytes with a volume value, and volume alone.
 */
using System;

namespace ValroBex.VoiceRecorder
{
    public interface IVoiceRecorder
    {
        event Action<Foundation.Error> OnRecorderDidReceivedError;
        event Action<byte[], float> OnRecorderDidUpdateAudioData;
        event Action<float> OnAudioRecorderDidUpdateVolume;
        int SampleRate { get; }
        void StartRecording();
        void StopRecording();
    }
}
