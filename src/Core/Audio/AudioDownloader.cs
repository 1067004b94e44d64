/*
 * Turns a URL or a local path into a fully loaded AudioClip. Each method issues a WWW request and
 * waits until the clip's load state is Loaded or Failed. A Failed load comes back as null, so
 * callers test the result for null.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

using ValroBex.Core.Networking;
using ValroBex.Foundation;

namespace ValroBex.Core.Audio
{
    public static class AudioDownloader
    {
        private const string LOG_SUBTYPE_NAME = "Audio downloader";

        public static async Task<AudioClip> Download(string url, AudioType audioType = AudioType.MPEG)
        {
            DebugHelper.Log($"Downloading audio from {url}.", LOG_SUBTYPE_NAME);

            await ConnectionChecker.CheckConnectionTask();

            using var www = new WWW(url);
            var clip = www.GetAudioClip(false, false, audioType);
            await new WaitUntil(() => clip.loadState == AudioDataLoadState.Loaded || clip.loadState == AudioDataLoadState.Failed);
            return clip.loadState == AudioDataLoadState.Loaded ? clip : null;
        }

        public static async Task<AudioClip> Load(string path, AudioType audioType = AudioType.MPEG)
        {
            DebugHelper.Log($"Loading audio from {path}.", LOG_SUBTYPE_NAME);

            if(System.IO.File.Exists(path))
            {
                System.IO.FileInfo info = new System.IO.FileInfo(path);

                // An existing empty file gives null without any request. A missing file still goes
                // to the request, and a failed load there also gives null.
                if(info.Length == 0)
                {
                    return null;
                }
            }

            using var www = new WWW($"file://{path}");
            var clip = www.GetAudioClip(false, false, audioType);
            await new WaitUntil(() => clip.loadState == AudioDataLoadState.Loaded || clip.loadState == AudioDataLoadState.Failed);
            return clip.loadState == AudioDataLoadState.Loaded ? clip : null;
        }
    }
}
