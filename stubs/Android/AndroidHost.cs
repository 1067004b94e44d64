// Stand-in for the native Android host app and its Java classes (reached through AndroidJavaObject/AndroidJavaClass):
// com.unity3d.player.UnityPlayer.currentActivity (the fields the scene reads, localizations, the stopUnity/finishUnity/
// sendAnalyticsMessage/sendCompleteMessage messages), PermissionManager, the Google Cloud and Nuance native speech
// recognizers, android.os.Environment; any other class or method (VibrationGenerator.play,
// MediaScannerConnection.scanFile, ...) is a message that is only printed. Every call the app makes is printed as a
// `host: ...` line and kept in AndroidHost.Calls; callbacks to the app's listeners print as `host: -> ...`.
// All host data comes from one JSON file (AndroidHost.Load(path); env ANDROID_HOST_JSON is loaded at start):
// {
//   "activity": { "learningUnitId": 12, "learningUnitType": "lesson" | "bot", "resourcesVersion": 1, "authKey": "...",
//                 "userAgent": "...", "motherLang": "de", "targetLang": "en", "isIntroDone": true,
//                 "isPhoneticActive": false, "sourceID": 0 },
//   "localizations": { "KEY": "text" },                          // getLocalization(key); a missing key gives the key
//   "permissions": { "android.permission.CAMERA": { "granted": true, "rationale": false, "answer": true } },
//                    // missing = granted; "answer" = what the user answers when asked (default true)
//   "planes": [ { "id": "floor", "center": [0, -1, 2], "rotation": [0, 0, 0, 1] /* or "normal": [0, 1, 0] */,
//                 "extentX": 1.5, "extentZ": 1.5 } ],           // AR planes, parsed into AndroidHost.Planes
//   "speech": { "utterances": ["I am fine"], "delay": 1.0 },     // said in turn, delay s after a recognizer starts
//   "externalStorage": "/path"                                   // Environment.getExternalStorageDirectory()
// }
// The user's speech reaches the active native recognizer as typed text: AndroidHost.Say(text) gives its listener the
// volume, partial results (word by word, when shouldReportPartialResults), the final result and the end callback.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class AndroidHost
    {
        public sealed class Plane
        {
            public string Id;
            public Vector3 Center;
            public Quaternion Rotation;
            public float ExtentX, ExtentZ;
        }

        private static readonly Dictionary<string, Func<object[], JavaObject>> Classes = new Dictionary<string, Func<object[], JavaObject>>
        {
            ["com.unity3d.player.UnityPlayer"] = a => new UnityPlayerClass(),
            ["android.os.Environment"] = a => new EnvironmentClass(),
            ["com.valrobex.permissions.PermissionManager"] = a => new PermissionManager(a),
            ["com.valrobex.googlecloudspeechrecognition.GoogleCloudSpeechRecognizer"] = a => new GoogleRecognizer(a),
            ["com.valrobex.speechrecognition.NuanceSpeechRecognizer"] = a => new NuanceRecognizer(a),
        };

        private static readonly string[] PermissionNames =
        {
            "unknown", "android.permission.RECORD_AUDIO", "android.permission.CAMERA", "android.permission.RECORD_AUDIO",
            "android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.READ_EXTERNAL_STORAGE"
        };

        private static readonly Queue<string> Pending = new Queue<string>();
        private static readonly Activity CurrentActivity = new Activity();
        private static Recognizer _active;

        public static JObject Json { get; private set; } = new JObject();
        public static List<Plane> Planes { get; } = new List<Plane>();
        public static List<string> Calls { get; } = new List<string>();

        static AndroidHost()
        {
            string path = Environment.GetEnvironmentVariable("ANDROID_HOST_JSON");
            if (!string.IsNullOrEmpty(path) && File.Exists(path)) Load(path);
        }

        #region Host calls

        public static void Load(string jsonPath) => LoadJson(File.ReadAllText(jsonPath));

        public static void LoadJson(string json)
        {
            Json = JObject.Parse(json);
            Pending.Clear();
            _active = null;
            foreach (JToken u in Json["speech"]?["utterances"] as JArray ?? new JArray()) Pending.Enqueue((string)u);
            Planes.Clear();
            int n = 0;
            foreach (JObject p in (Json["planes"] as JArray ?? new JArray()).OfType<JObject>())
            {
                float[] c = p["center"]?.ToObject<float[]>() ?? new float[3];
                float[] r = p["rotation"]?.ToObject<float[]>();
                Planes.Add(new Plane
                {
                    Id = (string)p["id"] ?? $"plane{n++}",
                    Center = new Vector3(c[0], c[1], c[2]),
                    Rotation = r != null ? new Quaternion(r[0], r[1], r[2], r[3]) : FromUp(p["normal"]?.ToObject<float[]>() ?? new[] { 0f, 1f, 0f }),
                    ExtentX = (float?)p["extentX"] ?? 1f,
                    ExtentZ = (float?)p["extentZ"] ?? 1f
                });
            }
        }

        // The user says this: the listening recognizer hears it now, else the next one that starts.
        public static void Say(string text)
        {
            Log($"user says \"{text}\"");
            if (_active != null && _active.Listening) _active.Hear(text);
            else Pending.Enqueue(text);
        }

        #endregion

        #region Bridge

        internal static JavaObject New(string className, object[] args, bool construct)
        {
            JavaObject o = Classes.TryGetValue(className, out var make) ? make(Unwrap(args)) : new JavaObject(ShortName(className));
            if (construct) Log($"new {o.Name}({string.Join(", ", (args ?? new object[0]).Select(o.Format))})");
            return o;
        }

        internal static object Invoke(JavaObject target, string method, object[] args, bool returns)
        {
            args = args ?? new object[0];
            string call = $"{target.Name}.{method}({string.Join(", ", args.Select(target.Format))})";
            if (!returns) Log(call);
            object[] plain = Unwrap(args);
            object result = null;
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == plain.Length && TryConvert(plain, x.GetParameters(), out _));
            if (m != null)
            {
                TryConvert(plain, m.GetParameters(), out object[] converted);
                result = m.Invoke(target, converted);
            }
            if (returns) Log(result is JavaObject ? call : $"{call} -> {target.Format(result)}");
            return result;
        }

        internal static object GetField(JavaObject target, string field)
        {
            object value = target.GetField(field);
            Log(value is JavaObject ? $"{target.Name}.{field}" : $"{target.Name}.{field} -> {target.Format(value)}");
            return value;
        }

        internal static void SetField(JavaObject target, string field, object value)
        {
            Log($"{target.Name}.{field} = {target.Format(value)}");
            target.SetField(field, value);
        }

        internal static T To<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return value is JavaObject o ? (T)(object)new AndroidJavaObject(o) : default;
            if (value is JToken token) return token.Type == JTokenType.Null ? default : token.ToObject<T>();
            if (value == null) return default;
            return value is T t ? t : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        internal static bool TryConvert(object[] args, ParameterInfo[] parameters, out object[] converted)
            => TryConvert(args, parameters.Select(p => p.ParameterType).ToArray(), out converted);

        private static bool TryConvert(object[] args, Type[] types, out object[] converted)
        {
            converted = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                Type t = types[i];
                if (args[i] == null || t.IsInstanceOfType(args[i])) converted[i] = args[i];
                else if (!(args[i] is IConvertible) || !(t.IsPrimitive || t == typeof(string))) return false;
                else
                    try { converted[i] = Convert.ChangeType(args[i], t, CultureInfo.InvariantCulture); }
                    catch (FormatException) { return false; }
            }
            return true;
        }

        private static object[] Unwrap(object[] args) => (args ?? new object[0]).Select(a => a is AndroidJavaObject j ? j.Target : a).ToArray();

        private static string ShortName(string className) => className.Substring(className.LastIndexOfAny(new[] { '.', '$' }) + 1);

        private static void Log(string line)
        {
            lock (Calls) Calls.Add(line);
            if (EngineHost.LogToConsole) Console.WriteLine("host: " + line);
        }

        // Host to app: the listener's method runs on the main thread (next frame).
        private static void Callback(AndroidJavaProxy listener, string method, params object[] args)
        {
            if (listener == null) return;
            Log($"-> {ShortName(listener.InterfaceName)}.{method}({string.Join(", ", args.Select(CurrentActivity.Format))})");
            EngineHost.Post(() => listener.Invoke(method, args));
        }

        private static Quaternion FromUp(float[] n)
        {
            float len = (float)Math.Sqrt(n[0] * n[0] + n[1] * n[1] + n[2] * n[2]);
            float x = n[0] / len, y = n[1] / len, z = n[2] / len;
            if (y < -0.9999f) return new Quaternion(1, 0, 0, 0);
            float w = 1 + y, q = (float)Math.Sqrt(z * z + x * x + w * w);
            return new Quaternion(z / q, 0, -x / q, w / q);
        }

        private static JObject PermissionState(string permission)
        {
            JObject all = Json["permissions"] as JObject ?? (JObject)(Json["permissions"] = new JObject());
            return all[permission] as JObject ?? (JObject)(all[permission] = new JObject());
        }

        #endregion

        #region Java objects of the host

        // A Java object: its public methods are what Java code can call; fields are read/written by name.
        internal class JavaObject
        {
            public readonly string Name;

            internal JavaObject(string name) => Name = name;

            internal virtual object GetField(string field)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
                return GetType().GetField(field, flags)?.GetValue(this) ?? GetType().GetProperty(field, flags)?.GetValue(this);
            }

            internal virtual void SetField(string field, object value)
            {
                FieldInfo f = GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public);
                if (f != null && TryConvert(new[] { value }, new[] { f.FieldType }, out object[] v)) f.SetValue(this, v[0]);
            }

            internal virtual string Format(object arg)
            {
                switch (arg)
                {
                    case null: return "null";
                    case bool b: return b ? "true" : "false";
                    case string s: return s;
                    case JavaObject o: return o.Name;
                    case AndroidJavaObject j: return j.Target.Name;
                    case AndroidJavaProxy p: return ShortName(p.InterfaceName);
                    case JValue v: return Format(v.Value);
                    case System.Collections.IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
                    case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                    default: return arg.ToString();
                }
            }
        }

        private sealed class UnityPlayerClass : JavaObject
        {
            public UnityPlayerClass() : base("UnityPlayer")
            {
            }

            public JavaObject currentActivity => CurrentActivity;
        }

        // The activity's fields are the JSON "activity" section; its messages (stopUnity, finishUnity, analytics) print.
        private sealed class Activity : JavaObject
        {
            private readonly JavaObject _context = new JavaObject("ApplicationContext");

            public Activity() : base("UnityPlayer.currentActivity")
            {
            }

            private static JObject Fields => Json["activity"] as JObject ?? (JObject)(Json["activity"] = new JObject());

            internal override object GetField(string field) => Fields[field];

            internal override void SetField(string field, object value) => Fields[field] = value == null ? JValue.CreateNull() : JToken.FromObject(value);

            public string getLocalization(string key) => (string)Json["localizations"]?[key] ?? key;

            public JavaObject getApplicationContext() => _context;
        }

        private sealed class EnvironmentClass : JavaObject
        {
            public EnvironmentClass() : base("Environment")
            {
            }

            public JavaObject getExternalStorageDirectory() => new JavaFile((string)Json["externalStorage"] ?? Application.persistentDataPath);
        }

        private sealed class JavaFile : JavaObject
        {
            private readonly string _path;

            public JavaFile(string path) : base($"File({path})") => _path = path;

            public string getAbsolutePath() => _path;
        }

        private sealed class PermissionManager : JavaObject
        {
            private readonly AndroidJavaProxy _callback;

            public PermissionManager(object[] args) : base("PermissionManager") => _callback = args.OfType<AndroidJavaProxy>().FirstOrDefault();

            private static JObject State(int type) => PermissionState(PermissionNames[Math.Clamp(type, 0, PermissionNames.Length - 1)]);

            public bool isPermissionGranted(int type) => (bool?)State(type)["granted"] ?? true;

            public bool shouldShowRational(int type) => (bool?)State(type)["rationale"] ?? false;

            // Not yet granted: the system dialog is answered with the JSON "answer".
            public void requestPermission(int type)
            {
                JObject state = State(type);
                if (!isPermissionGranted(type) && ((bool?)state["answer"] ?? true)) state["granted"] = true;
                Callback(_callback, "onComplete", isPermissionGranted(type));
            }

            internal override string Format(object arg) => arg is int i ? PermissionNames[Math.Clamp(i, 0, PermissionNames.Length - 1)] : base.Format(arg);
        }

        // A native recognizer: listens from start until it hears the user (Say) or is stopped/cancelled.
        private abstract class Recognizer : JavaObject
        {
            private readonly AndroidJavaProxy _listener;
            private readonly int _noSpeechCode;
            private readonly string _onStart, _onPartial, _onFinal, _onEnd, _onError, _onVolume;
            public bool shouldReportPartialResults;
            internal bool Listening;

            protected Recognizer(string name, object[] args, int noSpeechCode, string callbacks) : base(name)
            {
                _listener = args.OfType<AndroidJavaProxy>().FirstOrDefault();
                _noSpeechCode = noSpeechCode;
                string[] c = callbacks.Split(' ');
                (_onStart, _onPartial, _onFinal, _onEnd, _onError, _onVolume) = (c[0], c[1], c[2], c[3], c[4], c[5]);
            }

            protected void Begin()
            {
                _active = this;
                Listening = true;
                Callback(_listener, _onStart);
                if (Pending.Count == 0) return;
                float due = Time.unscaledTime + ((float?)Json["speech"]?["delay"] ?? 1f);
                Action wait = null;
                wait = () =>
                {
                    if (Time.unscaledTime < due) return;
                    EngineHost.OnFrame -= wait;
                    if (Listening && _active == this && Pending.Count > 0) Say(Pending.Dequeue());
                };
                EngineHost.OnFrame += wait;
            }

            internal void Hear(string text)
            {
                Listening = false;
                Callback(_listener, _onVolume, 60f);
                string[] words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (shouldReportPartialResults)
                    for (int i = 1; i < words.Length; i++) Callback(_listener, _onPartial, string.Join(" ", words.Take(i)));
                Callback(_listener, _onFinal, text);
                Callback(_listener, _onEnd);
            }

            // Stopped before the user said anything: no audio input.
            protected void Stop()
            {
                if (!Listening) return;
                Listening = false;
                Callback(_listener, _onError, "No speech input", _noSpeechCode);
                Callback(_listener, _onEnd);
            }

            protected void Cancel()
            {
                if (!Listening) return;
                Listening = false;
                Callback(_listener, _onEnd);
            }
        }

        private sealed class GoogleRecognizer : Recognizer
        {
            public GoogleRecognizer(object[] args) : base("GoogleCloudSpeechRecognizer", args, 501,
                "onRecognitionStart onPartialSpeechRecognized onFinalSpeechRecognized onCompleted onError onVolumeUpdated")
            {
            }

            public void startVoiceRecorder() => Begin();
            public void stopVoiceRecorder() => Stop();
            public void cancelVoiceRecorder() => Cancel();

            public void shutDownSpeech()
            {
                Cancel();
                if (_active == this) _active = null;
            }
        }

        private sealed class NuanceRecognizer : Recognizer
        {
            public NuanceRecognizer(object[] args) : base("NuanceSpeechRecognizer", args, 1,
                "onStart onPartialRecognition onFinalRecognition onFinish onError onUpdateVolume")
            {
            }

            public void start() => Begin();
            public void stop() => Stop();
            public void cancel() => Cancel();
        }

        #endregion
    }
}
