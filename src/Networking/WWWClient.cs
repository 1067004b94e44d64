/*
 * Downloads one asset bundle with Unity's WWW and writes the bytes to the bundle's location and
 * name. StartDownload stores the request and awaits it. Success, a request error or a save error
 * each fire their callback and then dispose the request through ClearWWW. StartTimeOut, used after
 * a download has started, reports an error only if that same request is still pending when the
 * wait ends.
 */
using System;
using System.IO;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using ValroBex.Foundation;

namespace ValroBex.Networking
{
    public class WWWClient
    {
        public readonly AssetBundleHelper.DownloadBundle DownloadBundle;

        public Action<WWWClient, int> OnDownloadCompleted;

        public Action<WWWClient, string> OnDownloadError;

        private WWW _www;

        public WWWClient(AssetBundleHelper.DownloadBundle bundle)
        {
            DownloadBundle = bundle;
        }

        /// <summary>
        /// Progress and byte count read zero before a start and after ClearWWW.
        /// </summary>
        public float Progress => _www != null ? _www.progress : 0;

        public int BytesDownloaded => _www != null ? _www.bytesDownloaded : 0;

        public bool IsStarted => _www != null;

        public async void StartTimeOut(float timeout)
        {
            // The request is captured before waiting. If it was cleared or replaced in the
            // meantime, the reference comparison below drops this timeout silently.
            var www = _www;
            await new WaitForSeconds(timeout);
            if (www == null || www != _www)
            {
                return;
            }

            Debug.Log($"We've Timed out after {timeout}");
            OnDownloadError?.Invoke(this, $"Timed out after {timeout}");
            ClearWWW();
        }

        public async void StartDownload()
        {
            DebugHelper.Log($"Starting download for url: {DownloadBundle.URL}");
            _www = new WWW(DownloadBundle.URL);
            await _www;
            // The null checks cover ClearWWW having run during the await, for example from a
            // timeout.
            if (_www != null && !string.IsNullOrEmpty(_www.error))
            {
                DebugHelper.LogError($"Download error:{_www.error}");
                OnDownloadError?.Invoke(this, _www.error);
                ClearWWW();
                return;
            }

            DebugHelper.Log("File downloaded");

            if (_www != null)
            {
                try
                {
                    // The path is Location + '/' + Name, so Location "/data" and Name "b1" give
                    // "/data/b1".
                    File.WriteAllBytes(DownloadBundle.Location + '/' + DownloadBundle.Name, _www.bytes);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    DebugHelper.LogError($"Save error:{e.Message}");
                    OnDownloadError?.Invoke(this, e.Message);
                    ClearWWW();
                    return;
                }

                DebugHelper.Log($"File saved {DownloadBundle.Name}");
                OnDownloadCompleted?.Invoke(this, _www.bytesDownloaded);
                ClearWWW();
            }
        }

        public void ClearWWW()
        {
            if (_www != null)
            {
                _www.Dispose();
                _www = null;
                Debug.Log("m_www URL has been disposed");
            }
        }
    }
}
