/*
 * Polls the first microphone device each frame while recording and raises volume and audio-data
 * events for the samples captured since the previous frame. StartRecording resets the read
 * position, starts a looping one-second 16 kHz clip and subscribes HandleOnUpdate to the shared
 * updater, which StopRecording unsubscribes before ending the device. HandleOnUpdate reads the
 * span between the last and current positions, wrapping around the clip, and passes the same
 * clamped volume to both events.
 */
using System;
using ValroBex.Foundation;
using ValroBex.Foundation.Extensions;
using UnityEngine;

// ReSharper disable InconsistentNaming

namespace ValroBex.VoiceRecorder
{
    public sealed class UnityVoiceRecorder : IVoiceRecorder
    {
        public event Action<Error> OnRecorderDidReceivedError;
        public event Action<byte[], float> OnRecorderDidUpdateAudioData;
        public event Action<float> OnAudioRecorderDidUpdateVolume;
        public int SampleRate => _alwaysRecordingAudioClip.frequency;
        
        AudioClip _alwaysRecordingAudioClip;
        int _lastSampleIndex = 0;
        float _framesAnalyzePassed = 0;

        
        public void StartRecording()
        {
            _framesAnalyzePassed = 0;
            _lastSampleIndex = 0;
            _alwaysRecordingAudioClip = null;
            _alwaysRecordingAudioClip = Microphone.Start(Microphone.devices[0], true, 1, 16000); //always recording
            ValroBex.Foundation.AutoMonoSingleton<UnityUpdaterManager>.Instance.OnUpdate += HandleOnUpdate;
        }
        
        public void StopRecording()
        {
            ValroBex.Foundation.AutoMonoSingleton<UnityUpdaterManager>.Instance.OnUpdate -= HandleOnUpdate;
            Microphone.End(Microphone.devices[0]);
        }

        void HandleOnUpdate()
        {
            int currentSampleIndex = Microphone.GetPosition(Microphone.devices[0]);

            // Forward distance through the looping clip: with 16000 samples, last 15900 and
            // current 100 gives (100 - 15900 + 16000) % 16000 = 200; equal positions give 0, so
            // nothing is raised.
            int sampleCount = (currentSampleIndex - _lastSampleIndex + _alwaysRecordingAudioClip.samples) % _alwaysRecordingAudioClip.samples;
            if (sampleCount > 0)
            {
                float rms = _alwaysRecordingAudioClip.GetRms(sampleCount, _lastSampleIndex);
                float db = 20 * Mathf.Log10(rms);

                // Maps -60..0 dB linearly onto 30..80: -60 dB gives 30, -30 gives 55, 0 gives 80;
                // a zero RMS makes the log negative infinity, which clamps to 30.
                float dbAdjusted = (db + 60f) / 60f * 50f + 30f;
                if (dbAdjusted < 30f)
                    dbAdjusted = 30f;
                else if (dbAdjusted > 80)
                    dbAdjusted = 80;
                OnAudioRecorderDidUpdateVolume?.Invoke(dbAdjusted);

                byte[] audioDataBytes = _alwaysRecordingAudioClip.ToBytes(sampleCount, _lastSampleIndex);
                OnRecorderDidUpdateAudioData?.Invoke(audioDataBytes, dbAdjusted);
            }

            // Runs even when no samples arrived.
            _lastSampleIndex = currentSampleIndex;
        }
    }
}
