// Stand-in for the Unity engine's Input, Screen and Application (UnityEngine): pointer and key state fed by the host
// through EngineHost, a 1080x1920 portrait screen, an Android player whose paths and reachability the host sets.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal enum Kind { Down, Move, Up, Key }
        private static readonly ConcurrentQueue<(Kind kind, Vector2 pos)> Events = new ConcurrentQueue<(Kind, Vector2)>();
        private static readonly ConcurrentQueue<KeyCode> Keys = new ConcurrentQueue<KeyCode>();
        private static bool _held, _down, _up;
        private static Vector3 _position;
        private static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>(), KeysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition => _position;
        public static bool GetMouseButtonDown(int button) => button == 0 && _down;
        public static bool GetMouseButtonUp(int button) => button == 0 && _up;
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => KeysUp.Contains(key);
        public static int touchCount => _held || _up ? 1 : 0;

        internal static void Enqueue(Kind kind, Vector2 pos, KeyCode key)
        {
            if (kind == Kind.Key) Keys.Enqueue(key);
            else Events.Enqueue((kind, pos));
        }

        // Applies the host's queued events: pointer events up to and including one press change per frame, so a
        // quick down+up shows as a down frame then an up frame. A key is down for one frame and up the next.
        internal static void BeginFrame()
        {
            _down = _up = false;
            KeysUp.Clear();
            KeysUp.UnionWith(KeysDown);
            KeysDown.Clear();
            while (Keys.TryPeek(out KeyCode key) && !KeysUp.Contains(key) && Keys.TryDequeue(out key)) KeysDown.Add(key);
            bool changed = false;
            while (Events.TryPeek(out var e))
            {
                if (changed) break;
                Events.TryDequeue(out e);
                _position = new Vector3(e.pos.x, e.pos.y, 0);
                if (e.kind == Kind.Down && !_held) { _held = _down = changed = true; }
                else if (e.kind == Kind.Up && _held) { _held = false; _up = changed = true; }
            }
        }

        internal static void Reset()
        {
            while (Events.TryDequeue(out _)) { }
            while (Keys.TryDequeue(out _)) { }
            _held = _down = _up = false;
            _position = Vector3.zero;
            KeysDown.Clear();
            KeysUp.Clear();
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        // Settable by the host (the engine's are read-only).
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Arabic = 1, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9, English = 10, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Norwegian = 26, Polish = 27,
        Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41
    }

    public static class Application
    {
        private static string _persistentDataPath, _streamingAssetsPath;

        public static bool isPlaying => true;
        // Host-settable: platform, data folders (defaults: env UNITY_PERSISTENT_DATA_PATH / UNITY_STREAMING_ASSETS_PATH,
        // else folders under the temp directory), reachability.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get => _persistentDataPath ??= Folder("UNITY_PERSISTENT_DATA_PATH", "persistent");
            set => _persistentDataPath = value;
        }

        public static string streamingAssetsPath
        {
            get => _streamingAssetsPath ??= Folder("UNITY_STREAMING_ASSETS_PATH", "streaming");
            set => _streamingAssetsPath = value;
        }

        private static string Folder(string variable, string name)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-player", name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
