/*
 * Plays a list of audio outputs one after another through an EAudioSource. Each item is loaded
 * from its local path when that file exists, and downloaded from its URL otherwise.
 * Play(OutputData) fills a queue and starts the first item. Each time the source reports a
 * finished clip, the item-end event is raised and the next item is dequeued; once the queue is
 * empty, the playlist-end event is raised with the flags given to Play. One
 * CancellationTokenSource is shared by all loads, so starting a new item or calling Stop abandons
 * any load still in flight.
 */
using ValroBex.Core.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using ValroBex.Core.Models.Output;
using ValroBex.Foundation.Extensions;
using UnityEngine;
using ValroBex.Foundation;

namespace ValroBex.Core.Audio
{
    public sealed class AudioPlayer
    { 
        #region Vars

        private EAudioSource _audioSource;
        private Queue<OutputDataComponent> _playlist;
        private OutputDataComponent _currentPlayingOutputDataComponent;

        /// <summary>
        /// A caller-chosen value passed back unchanged in the playlist start and end events.
        /// </summary>
        private int _additionalFlags;

        private bool _isPaused;

        public event Action<int> OnAudioPlayerDidStartPlaying;
        public event Action<OutputDataComponent> OnAudioPlayerDidStartPlayingOutputData;
        public event Action<OutputDataComponent> OnAudioPlayerDidEndPlayingOutputData;
        public event Action<int> OnAudioPlayerDidEndPlaying;

        private CancellationTokenSource _cancellationToken;

        #endregion
        
        public AudioPlayer(EAudioSource audioSource)
        {
            _audioSource = audioSource;
            _audioSource.AudioClipDidPlay += HandleAudioClipDidPlay;
        }
        
        #region Methods

        /// <summary>
        /// Replaces any queue that is still playing. The start event fires before the empty check,
        /// so an empty list with flags 3 raises start(3) and then end(3) at once.
        /// </summary>
        public void Play(OutputData outputDatas, int additionalFlags = 0)
        {
            _isPaused = false;
            _playlist = new Queue<OutputDataComponent>(outputDatas);
            _additionalFlags = additionalFlags;

            OnAudioPlayerDidStartPlaying?.Invoke(additionalFlags);

            if (_playlist.Count == 0)
            {
                OnAudioPlayerDidEndPlaying?.Invoke(_additionalFlags);
                return;
            }

            _currentPlayingOutputDataComponent = _playlist.Dequeue();
            Play(_currentPlayingOutputDataComponent);
        }

        public void Resume()
        {
            if (_isPaused)
            {
                _audioSource.Play();
                _isPaused = false;
            }
        }

        /// <summary>
        /// Tests the source's own IsPlaying flag, so a second Pause, or a Pause while no clip is
        /// sounding, leaves _isPaused unchanged.
        /// </summary>
        public void Pause()
        {
            if (!_audioSource.IsPlaying)
            {
                return;
            }
        
            _isPaused = true;
            _audioSource.Pause();
        }

        // Needed for iOS since it doesn't allow any other playback stream once you instantiate the recorder.
        // This solution comes from here: https://forum.unity.com/threads/ios-audio-playback-stops-when-using-microphone.397279/
        [DllImport("__Internal")]
        private static extern void changeAudioSessionCategoryToPlayback();

        /// <summary>
        /// Stopping the source also stops its end-of-clip coroutine, so no item-end event fires and
        /// the queue does not advance. The cancel sends a pending load into the cancellation catch
        /// in Play.
        /// </summary>
        public void Stop()
        {
            _audioSource.Stop();
            _cancellationToken?.Cancel();
        }

        /// <summary>
        /// Sums only the items still queued, so the item already dequeued and playing is not
        /// counted. Each clip is loaded in turn, and an item that loads as null adds nothing.
        /// </summary>
        public async Task<float> CalculateOutputDuration()
        {
            var totalDuration = 0f;
            var outputData = _playlist.ToArray();

            foreach (var outputDataComponent in outputData)
            {
                AudioClip audioClip;
                if (System.IO.File.Exists(outputDataComponent.OutputAudioPath))
                {
                    audioClip = await AudioDownloader.Load(outputDataComponent.OutputAudioPath);
                }
                else
                {
                    audioClip = await AudioDownloader.Download(outputDataComponent.OutputAudioURL);
                }

                if (audioClip != null)
                {
                    totalDuration += audioClip.length;
                }
            }

            return totalDuration;
        }
        
        /// <summary>
        /// When several items in a row have neither a URL nor a path, the calls recurse
        /// synchronously through GoToNextPlaylistItem until one has audio or the queue is empty.
        /// </summary>
        private async void Play(OutputDataComponent outputData)
        {
            if (string.IsNullOrEmpty(outputData.OutputAudioURL) && string.IsNullOrEmpty(outputData.OutputAudioPath))
            {
                GoToNextPlaylistItem();
                return;
            }

            // Cancelling the previous source makes an earlier call that is still awaiting a load
            // exit through the catch below instead of playing over this one.
            _cancellationToken?.Cancel();
            _cancellationToken = new CancellationTokenSource();
            
            AudioClip downloadedClip;
            try
            {
                if (System.IO.File.Exists(outputData.OutputAudioPath))
                {
                    downloadedClip = await AudioDownloader.Load(outputData.OutputAudioPath)
                        .WithCancellation(_cancellationToken.Token);
                }
                else
                {
                    downloadedClip = await AudioDownloader.Download(outputData.OutputAudioURL)
                        .WithCancellation(_cancellationToken.Token);
                }

                if (downloadedClip == null)
                {
                    GoToNextPlaylistItem();
                    return;
                }

                // if downloaded clip length == 0 the server is probably generating the clip so we must wait
                if (downloadedClip.length == 0)
                {
                    // A zero-length clip is fetched once more from the URL, even if the first clip
                    // came from the local file, and the result is played whatever its length.
                    downloadedClip = await AudioDownloader.Download(outputData.OutputAudioURL)
                        .WithCancellation(_cancellationToken.Token);
                }

                _audioSource.Play(downloadedClip);
                OnAudioPlayerDidStartPlayingOutputData?.Invoke(_currentPlayingOutputDataComponent);
            }
            catch (OperationCanceledException)
            {
                DebugHelper.Log("Audio play from web canceled");
            }
        }
        
        private void GoToNextPlaylistItem()
        {
            if (_playlist.Count == 0)
            {
                OnAudioPlayerDidEndPlaying?.Invoke(_additionalFlags);
                return;
            }

            _currentPlayingOutputDataComponent = _playlist.Dequeue();
            Play(_currentPlayingOutputDataComponent);
        }

        private void HandleAudioClipDidPlay(AudioClip audioClip)
        {
            OnAudioPlayerDidEndPlayingOutputData?.Invoke(_currentPlayingOutputDataComponent);
            GoToNextPlaylistItem();
        }
        
        #endregion
    }
}
