/*
 * Records from the first microphone into a looping one-second clip at 8000 Hz. StartVoiceRecorder
 * subscribes HandleOnUpdate to the updater's per-frame event, and StopVoiceRecorder unsubscribes
 * it. Each frame, the recorder reads the samples written since the previous frame, turns them into
 * a 30–80 volume score and raises the volume and byte-data events. SampleRate reads the clip, so
 * call it only after Start has run.
 */
using System;
using ValroBex.Foundation;
using ValroBex.Foundation.Extensions;
using UnityEngine;

namespace ValroBex.Recording
{
    public sealed class UnityVoiceRecorder : AbstractVoiceRecorder
    {
        public override event Action<string> OnRecorderDidReceivedError;
        public override event Action<byte[], float> OnRecorderDidUpdateAudioData;
        public override event Action<float> OnAudioRecorderDidUpdateVolume;

        public override int SampleRate
        {
            get
            {
                return _alwaysRecordingAudioClip.frequency;
            }
        }

        private AudioClip _alwaysRecordingAudioClip;
        private int _lastSampleIndex;
        private float _framesAnalyzePassed;

        protected override void StartVoiceRecorder()
        {
            _framesAnalyzePassed = 0;
            _lastSampleIndex = 0;
            _alwaysRecordingAudioClip = null;
            // The loop flag makes the microphone overwrite the clip from the start once the
            // one-second buffer is full.
            _alwaysRecordingAudioClip = Microphone.Start(Microphone.devices[0], true, 1, 8000);
            ValroBex.Foundation.AutoMonoSingleton<UnityUpdaterManager>.Instance.OnUpdate += HandleOnUpdate;
        }

        protected override void StopVoiceRecorder()
        {
            ValroBex.Foundation.AutoMonoSingleton<UnityUpdaterManager>.Instance.OnUpdate -= HandleOnUpdate;
            Microphone.End(Microphone.devices[0]);
        }

        private void HandleOnUpdate()
        {
            int currentSampleIndex = Microphone.GetPosition(Microphone.devices[0]);
            // Adding the clip length handles wrap-around. With 8000 samples, last index 7900 and
            // current index 100, the count is (100-7900+8000)%8000 = 200.
            int sampleCount = (currentSampleIndex - _lastSampleIndex + _alwaysRecordingAudioClip.samples) % _alwaysRecordingAudioClip.samples;
            if (sampleCount <= 0)
            {
                _lastSampleIndex = currentSampleIndex;
                return;
            }

            // calc volume
            float rms = _alwaysRecordingAudioClip.GetRms(sampleCount, _lastSampleIndex);

            // to DB
            float rmsDB = 20 * Mathf.Log10(rms);
            // Maps -60 dB to 30 and 0 dB to 80. An rms of 0.1 gives -20 dB, which scores about
            // 63.3. Silence gives negative infinity, which the clamps below raise to 30.
            float rmsVolume = (rmsDB + 60) / 60 * 50 + 30;
            rmsVolume = rmsVolume < 30 ? 30 : rmsVolume;
            rmsVolume = rmsVolume > 80 ? 80 : rmsVolume;

            OnAudioRecorderDidUpdateVolume?.Invoke(rmsVolume);

            byte[] data = _alwaysRecordingAudioClip.ToBytes(sampleCount, _lastSampleIndex);
            OnRecorderDidUpdateAudioData?.Invoke(data, rmsVolume);

            // Advances the index so the next frame begins where this one ended.
            _lastSampleIndex = currentSampleIndex;
        }
    }
}
