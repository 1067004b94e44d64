using System;
using System.Collections;
using UnityEngine;

namespace ValroBex.Core.Audio
{
    /// <summary>
    /// Guarantees GetComponent in AwakeComponent finds a source.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class EAudioSource : BaseMonoBehaviour
    {
        #region Events

        /// <summary>
        /// Raised only when playback ends by itself, with the clip assigned at that moment.
        /// </summary>
        public event System.Action<AudioClip> AudioClipDidPlay;

        #endregion

        #region Fields

        /// <summary>
        /// A reference to the current <see cref="AudioSource"/>.
        /// </summary>
        protected AudioSource _audioSource;

        /// <summary>
        /// A reference to the current coroutine that starts when the <see cref="WaitAudioEnd"/> is created to track the end of the audio.
        /// </summary>
        private Coroutine _coroutineWaitAudioEnd;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the complete information about the loaded <see cref="AudioClip"/> from the inner <see cref="_audioSource"/> object.
        /// </summary>
        /// <value>Returns a <see cref="AudioClip"/>.</value>
        public AudioClip AudioClip
        {
            get => _audioSource.clip;
            set => _audioSource.clip = value;
        }

        /// <summary>
        /// Gets if the <see cref="_audioSource"/> is playing the <see cref="AudioClip"/> or not.
        /// </summary>
        /// <value>Returns <c>true</c> if the audio is played or <c>false</c> if it is not.</value>
        public bool IsPlaying { get; protected set; }

        #endregion

        #region MonoBehaviour lifecycle

        /// <summary>
        /// Calls the MonoBehaviour AwakeComponent and initializes the current <see cref="AudioSource"/>.
        /// </summary>
        protected override void AwakeComponent()
        {
            base.AwakeComponent();
            _audioSource = GetComponent<AudioSource>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Plays the loaded <see cref="AudioClip"/> in the current <see cref="AudioSource"/>.
        /// </summary>
        public void Play()
        {
            // Without this, an earlier wait would keep running and raise the event a second time
            // when the new playback ends.
            if (_coroutineWaitAudioEnd != null)
            {
                StopCoroutine(_coroutineWaitAudioEnd);
            }

            IsPlaying = true;
            _audioSource.Play();

            _coroutineWaitAudioEnd = StartCoroutine(WaitAudioEnd());
        }

        public void Play(AudioClip audioClip)
        {
            AudioClip = audioClip;
            Play();
        }

        /// <summary>
        /// Stops the <see cref="AudioClip"/> in the current <see cref="AudioSource"/> object.
        /// </summary>
        public void Stop()
        {
            if (!IsPlaying)
            {
                return;
            }
            
            // Stopping the wait here means the event is not raised for a stopped clip. The
            // IsPlaying guard ensures Play has created the wait.
            StopCoroutine(_coroutineWaitAudioEnd);
            
            IsPlaying = false;

            _audioSource.Stop();
        }

        public void Pause()
        {
            if (!IsPlaying)
            {
                return;
            }
            
            // As in Stop, a paused clip raises no end event.
            StopCoroutine(_coroutineWaitAudioEnd);

            IsPlaying = false;

            _audioSource.Pause();
        }

        /// <summary>
        /// Prepares a <see cref="IEnumerator"/> that returns when the current <see cref="AudioSource"/> audio ends.
        /// </summary>
        /// <returns>A <see cref="IEnumerator"/> object that is later transformed into a <see cref="Coroutine"/>.</returns>
        private IEnumerator WaitAudioEnd()
        {
            // Checked every frame, so the wait ends whenever the source stops for any reason other
            // than this component's Stop or Pause. With no clip assigned the source never starts,
            // so the wait ends on its first check and the event gets null.
            yield return new WaitUntil(() => !_audioSource.isPlaying);
            IsPlaying = false;
            AudioClipDidPlay?.Invoke(AudioClip);
        }

        #endregion
    }
}
