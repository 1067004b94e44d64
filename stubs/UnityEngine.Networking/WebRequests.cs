// Stand-in for the Unity engine's web and asset loading (UnityEngine, UnityEngine.Networking): WWW, UnityWebRequest
// with its upload/download handlers and async operation, AssetBundle. HTTP goes over one shared HttpClient, `file://`
// URLs are read from disk, a plain path is a malformed URL as in the engine; the work runs on the thread pool;
// WWW.isDone turns true once it finished, async operations finish on the main thread (EngineHost.Post: isDone flips and `completed` runs within a frame).
// An asset bundle is a file loaded as a named bundle whose assets are what the host registered for that name
// (AssetBundle.Register), else a blank GameObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class WebResult
    {
        public byte[] Data = new byte[0];
        public long Code;
        public string Error;
        public bool NetworkError, HttpError;
    }

    // One transfer on the thread pool; onResult runs on the worker before the job counts as done.
    internal sealed class WebJob
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private volatile bool _aborted;
        public readonly Task<WebResult> Task;
        public long Received, Total = -1;

        public WebJob(string url, string method, byte[] body, List<KeyValuePair<string, string>> headers, int timeoutSec, Action<WebResult> onResult)
        {
            if (timeoutSec > 0) _cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSec));
            Task = System.Threading.Tasks.Task.Run(async () =>
            {
                WebResult r = await Fetch(url, method, body, headers);
                onResult?.Invoke(r);
                return r;
            });
        }

        public bool IsDone => Task.IsCompleted;
        public WebResult Result => Task.IsCompleted ? Task.Result : null;
        public float Progress => IsDone ? 1f : Total > 0 ? Interlocked.Read(ref Received) / (float)Total : 0f;

        public void Abort()
        {
            _aborted = true;
            _cancel.Cancel();
        }

        private async Task<WebResult> Fetch(string url, string method, byte[] body, List<KeyValuePair<string, string>> headers)
        {
            var r = new WebResult();
            try
            {
                if (!url.Contains("://"))
                {
                    r.NetworkError = true;
                    r.Error = "Malformed URL";
                    return r;
                }
                if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    r.Data = await File.ReadAllBytesAsync(new Uri(url).LocalPath, _cancel.Token);
                    Received = Total = r.Data.Length;
                    return r;
                }
                using (var request = new HttpRequestMessage(new HttpMethod(method ?? "GET"), url))
                {
                    if (body != null) request.Content = new ByteArrayContent(body);
                    foreach (var h in headers ?? new List<KeyValuePair<string, string>>())
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    using (var response = await Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
                    {
                        r.Code = (long)response.StatusCode;
                        Total = response.Content.Headers.ContentLength ?? -1;
                        var buffer = new MemoryStream();
                        using (var stream = await response.Content.ReadAsStreamAsync(_cancel.Token))
                        {
                            var chunk = new byte[16384];
                            int n;
                            while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, _cancel.Token)) > 0)
                            {
                                buffer.Write(chunk, 0, n);
                                Interlocked.Add(ref Received, n);
                            }
                        }
                        r.Data = buffer.ToArray();
                        if (r.Code >= 400)
                        {
                            r.HttpError = true;
                            r.Error = $"HTTP/1.1 {r.Code} {response.ReasonPhrase}";
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                r.NetworkError = true;
                r.Error = _aborted ? "Request aborted" : "Request timeout";
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                r.NetworkError = true;
                r.Error = "Cannot read file: " + e.Message;
            }
            catch (Exception e)
            {
                r.NetworkError = true;
                r.Error = "Cannot connect to destination host: " + e.Message;
            }
            return r;
        }
    }

    internal static class AsyncOperationHost
    {
        // Completion is applied on the main thread: isDone flips and `completed` runs within a frame.
        internal static void FinishWhen(this AsyncOperation op, Task task) => task.ContinueWith(_ => EngineHost.Post(op.Finish));
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly WebJob _job;

        private readonly string _url;

        public WWW(string url)
        {
            _url = url;
            _job = new WebJob(url, "GET", null, null, 0, null);
        }

        public bool isDone => _job.IsDone;
        public override bool keepWaiting => !isDone;
        public float progress => _job.Progress;
        public int bytesDownloaded => (int)Interlocked.Read(ref _job.Received);
        public byte[] bytes => _job.Result?.Data ?? new byte[0];
        public string error => _job.Result?.Error;

        // The clip is returned at once and fills (loadState Loaded) when the download finished, or fails (loadState
        // Failed) when the request failed.
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            var clip = new AudioClip { name = Path.GetFileNameWithoutExtension(_url.Split('?')[0]) };
            clip.loadState = AudioDataLoadState.Loading;
            _job.Task.ContinueWith(t =>
            {
                if (t.Result.Error != null) clip.loadState = AudioDataLoadState.Failed;
                else clip.FillFrom(t.Result.Data);
            });
            return clip;
        }

        public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(bytes);

        public void Dispose()
        {
            if (!isDone) _job.Abort();
        }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] data;
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) => this.data = data;
    }

    public class DownloadHandler
    {
        private volatile byte[] _data;

        public string text => _data == null ? string.Empty : Encoding.UTF8.GetString(_data);

        internal virtual void Receive(byte[] bytes) => _data = bytes;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string _url;

        public DownloadHandlerAudioClip(string url, AudioType audioType) => _url = url;

        public AudioClip audioClip { get; private set; }

        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            audioClip = AudioClip.FromBytes(Path.GetFileNameWithoutExtension(_url.Split('?')[0]), bytes);
        }

        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(Task task) => this.FinishWhen(task);
    }

    public class UnityWebRequest : IDisposable
    {
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private WebJob _job;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isNetworkError => _job?.Result?.NetworkError == true;
        public bool isHttpError => _job?.Result?.HttpError == true;
        public string error => _job?.Result?.Error;

        public void SetRequestHeader(string name, string value) => _headers.Add(new KeyValuePair<string, string>(name, value));

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            DownloadHandler handler = downloadHandler;
            _job = new WebJob(url, method, uploadHandler?.data, _headers, timeout, r => handler?.Receive(r.Data));
            return new UnityWebRequestAsyncOperation(_job.Task);
        }

        public void Abort() => _job?.Abort();

        public void Dispose() => Abort();
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
            => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }
}

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private static readonly Dictionary<string, List<Object>> Registered = new Dictionary<string, List<Object>>();
        private List<Object> _assets;

        internal static void Clear() => Registered.Clear();

        // Host call: an asset a bundle of this name holds; a GameObject becomes a prefab asset (out of the scene).
        public static void Register(string bundleName, Object asset)
        {
            if (asset is GameObject go)
            {
                go.transform.SetParent(null, false);
                go._isAsset = true;
            }
            if (!Registered.TryGetValue(bundleName, out List<Object> list)) Registered[bundleName] = list = new List<Object>();
            list.Add(asset);
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
            => new AssetBundleCreateRequest(path, System.Threading.Tasks.Task.Run(() => File.Exists(path)));

        public T LoadAsset<T>(string name) where T : Object
        {
            T[] all = Assets().OfType<T>().ToArray();
            return all.FirstOrDefault(a => a.name == name || a.name == Path.GetFileNameWithoutExtension(name)) ?? all.FirstOrDefault();
        }

        private Object[] Assets()
        {
            if (_assets == null)
            {
                string bare = Path.GetFileNameWithoutExtension(name);
                _assets = Registered.TryGetValue(name, out List<Object> list) || Registered.TryGetValue(bare, out list)
                    ? list.ToList()
                    : new List<Object> { new GameObject(bare, true) { _isAsset = true } };
            }
            return _assets.ToArray();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        private readonly string _path;
        private readonly Task<bool> _exists;
        private AssetBundle _bundle;

        internal AssetBundleCreateRequest(string path, Task<bool> exists)
        {
            _path = path;
            _exists = exists;
            this.FinishWhen(exists);
        }

        // Null when the file is missing, as for a file that is not a bundle.
        public AssetBundle assetBundle
        {
            get
            {
                if (_bundle == null && isDone && _exists.Result) _bundle = new AssetBundle { name = Path.GetFileName(_path) };
                return _bundle;
            }
        }
    }
}
