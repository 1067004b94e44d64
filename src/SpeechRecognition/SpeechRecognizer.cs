/*
 * Runs one listening session: audio chunks from the voice recorder are gated by a volume threshold
 * before reaching a speech recognition requester, whose results and errors are raised again with
 * this recognizer as sender. Start resets the session and starts recording; quiet chunks wait in a
 * bounded queue until the first loud chunk starts the requester, flushes the queue and sends that
 * chunk, and every later chunk is sent as well. After speech has been heard, a quiet chunk
 * schedules Stop one second later unless a loud chunk stops that timer first. Stop sends the
 * collected audio only if the threshold was ever crossed; otherwise it cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValroBex.Foundation;
using ValroBex.VoiceRecorder;
using JetBrains.Annotations;
using UnityEngine;

namespace ValroBex.SpeechRecognition
{
    public sealed class SpeechRecognizer
    {
        [CanBeNull]
        private IVoiceRecorder _voiceRecorder;
        [CanBeNull]
        public IVoiceRecorder VoiceRecorder
        {
            get { return _voiceRecorder; }
            // Detaches the handlers from the old recorder before attaching them to the new one, so
            // only the current recorder feeds this recognizer and a swapped-out one cannot deliver
            // audio twice.
            set 
            {
                if (_voiceRecorder != null)
                {
                    _voiceRecorder.OnRecorderDidUpdateAudioData -= HandleVoiceRecorderOnRecorderDidUpdateAudioData;
                    _voiceRecorder.OnAudioRecorderDidUpdateVolume -= HandleVoiceRecorderOnAudioRecorderDidUpdateVolume;
                    _voiceRecorder.OnRecorderDidReceivedError -= HandleVoiceRecorderOnRecorderDidReceivedError;
                }

                _voiceRecorder = value;

                if (_voiceRecorder != null)
                {
                    _voiceRecorder.OnRecorderDidUpdateAudioData += HandleVoiceRecorderOnRecorderDidUpdateAudioData;
                    _voiceRecorder.OnAudioRecorderDidUpdateVolume += HandleVoiceRecorderOnAudioRecorderDidUpdateVolume;
                    _voiceRecorder.OnRecorderDidReceivedError += HandleVoiceRecorderOnRecorderDidReceivedError;
                }
            }
        }

        /// <summary>
        /// Read-only, so its handlers are attached once in the constructor and never moved;
        /// Language and Credentials below only pass through to it.
        /// </summary>
        public ISpeechRecognitionRequester SpeechRecognitionRequester { get; }
        public Language Language {
            get { return SpeechRecognitionRequester.Language; }
            set { SpeechRecognitionRequester.Language = value; }
        }
        /// <summary>
        /// Compared with &gt;= against each chunk's volume; at the default 0, any chunk with a
        /// volume of 0 or more counts as speech.
        /// </summary>
        public float Threshold;

        public bool IsStarted { get; private set; }
        /// <summary>
        /// Set by the first loud chunk and cleared only by Start; it decides whether chunks are
        /// forwarded and whether Stop sends or cancels.
        /// </summary>
        private bool _wasOverThreshold = false;

        public SpeechRecognitionCredentials Credentials {
            get { return SpeechRecognitionRequester.Credential; }
            set { SpeechRecognitionRequester.Credential = value; }
        }

        public event Action<SpeechRecognizer> OnRecognizingStart;
        public event Action<SpeechRecognizer> OnListeningStart;
        public event Action<SpeechRecognizer, string, bool> OnResult;
        public event Action<SpeechRecognizer, Error> OnError;
        public event Action<SpeechRecognizer> OnCancel;
        public event Action<SpeechRecognizer, float> OnUpdateVolume;
        public event Action<SpeechRecognizer> OnListeningEnd;
        public event Action<SpeechRecognizer> OnVoiceOverThreshold;
        public event Action<SpeechRecognizer> OnVoiceBelowThreshold;

        [CanBeNull] private TimingHandler _timingAutoStop;
        /// <summary>
        /// A count of chunks, not bytes; once it is full, each new quiet chunk pushes out the
        /// oldest.
        /// </summary>
        private const int MAXIMUM_AUDIO_BUFFER_SIZE = 60;
        private Queue<byte[]> _preThresholdAudioBuffer;

        public SpeechRecognizer(IVoiceRecorder voiceRecorder, ISpeechRecognitionRequester speechRecognitionRequester)
        {
            // Goes through the property so the recorder's events get subscribed.
            VoiceRecorder = voiceRecorder;
            SpeechRecognitionRequester = speechRecognitionRequester;

            SpeechRecognitionRequester.OnResult += HandleSpeechRecognitionRequesterOnResult;
            SpeechRecognitionRequester.OnError += HandleSpeechRecognitionRequesterOnError;
        }

        /// <summary>
        /// VoiceRecorder must be non-null here, since it is used without a check.
        /// </summary>
        public void Start(List<string> expectedOutputs = null)
        {
            IsStarted = true;
            _wasOverThreshold = false;
            // A new queue each session, because flushing it on the first loud chunk sets the field
            // to null.
            _preThresholdAudioBuffer = new Queue<byte[]>(MAXIMUM_AUDIO_BUFFER_SIZE);
            SpeechRecognitionRequester.ExpectedOutputs = expectedOutputs;

            VoiceRecorder.StartRecording();

            // Read only after StartRecording, then copied to the requester for its upload format.
            SpeechRecognitionRequester.SamplingRate = VoiceRecorder.SampleRate;

            OnListeningStart?.Invoke(this);
        }

        /// <summary>
        /// If no chunk ever reached the threshold, the requester was never started, so the session
        /// is cancelled instead of sent.
        /// </summary>
        public void Stop() { StopInternals(!_wasOverThreshold); }

        public void Cancel()
        {
            StopInternals(true);
            SpeechRecognitionRequester.Cancel();
        }

        /// <summary>
        /// Recording stops before the requester is told, so no chunk arrives after Stop or Cancel
        /// has been sent.
        /// </summary>
        private void StopInternals(bool isCanceled)
        {
            _timingAutoStop?.Stop();
            IsStarted = false;
            VoiceRecorder.StopRecording();
            if (isCanceled)
            {
                SpeechRecognitionRequester?.Cancel();
                OnCancel?.Invoke(this);
                DebugHelper.Log("Recognition requester cancelled");
            }
            else
            {
                OnListeningEnd?.Invoke(this);
                SpeechRecognitionRequester?.Stop();
                DebugHelper.Log("Recognition requester stop");
            }
        }

        /// <summary>
        /// Example with Threshold 0.1: volumes 0.05, 0.05 are queued; 0.2 starts the requester,
        /// sends both queued chunks joined and then this chunk; a following 0.05 is still sent and
        /// schedules Stop after one second.
        /// </summary>
        private void HandleVoiceRecorderOnRecorderDidUpdateAudioData([NotNull] byte[] audioData, float volume)
        {
            if (volume >= this.Threshold)
            {
                if (!_wasOverThreshold)
                {
                    SpeechRecognitionRequester.Start();
                    OnRecognizingStart?.Invoke(this);
                }

                _wasOverThreshold = true;
                _timingAutoStop?.Stop();
                OnVoiceOverThreshold?.Invoke(this);
            }
            else
            {
                //fill the queue to keep the pre-threshold audio
                if (!_wasOverThreshold)
                {
                    // Keeps only the newest MAXIMUM_AUDIO_BUFFER_SIZE chunks before speech.
                    if (_preThresholdAudioBuffer.Count == MAXIMUM_AUDIO_BUFFER_SIZE)
                        _preThresholdAudioBuffer.Dequeue();

                    _preThresholdAudioBuffer.Enqueue(audioData);
                }
                
                OnVoiceBelowThreshold?.Invoke(this);
                // && binds tighter than ||: schedule when speech was heard and no timer exists, or
                // when an earlier timer has finished.
                if (_wasOverThreshold && _timingAutoStop == null || _timingAutoStop != null && !_timingAutoStop.IsRunning)
                {
                    // Checked again because the second half of the condition alone could be true
                    // in a session where no speech was heard yet.
                    if (_wasOverThreshold)
                        _timingAutoStop = TimingHandler.CallDelayed(1f, Stop);
                }
            }

            if (_wasOverThreshold)
            {
                //If our queue has pre-threshold audio data send it to the speech request before calling recognize for the current data
                if (_preThresholdAudioBuffer != null && _preThresholdAudioBuffer.Count > 0)
                {
                    // Chunks are joined oldest first; three 320-byte chunks become one 960-byte
                    // array.
                    byte[] allPreThresholdAudioBufferData = _preThresholdAudioBuffer
                        .SelectMany(bytes => bytes)
                        .ToArray();

                    SpeechRecognitionRequester.Recognize(allPreThresholdAudioBufferData);

                    //We don't need anymore our buffer, we don't want to keep sending it over and over
                    _preThresholdAudioBuffer = null;
                }

                SpeechRecognitionRequester.Recognize(audioData);
            }
        }

        private void HandleVoiceRecorderOnAudioRecorderDidUpdateVolume(float volume)
        {
            OnUpdateVolume?.Invoke(this, volume);
        }

        private void HandleVoiceRecorderOnRecorderDidReceivedError(Error error)
        {
            OnError?.Invoke(this, error);
        }

        private void HandleSpeechRecognitionRequesterOnResult(string recognizedText, bool isFinal)
        {
            OnResult?.Invoke(this, recognizedText, isFinal);
        }

        private void HandleSpeechRecognitionRequesterOnError(Error error)
        {
            OnError?.Invoke(this, error);
        }
    }
}
