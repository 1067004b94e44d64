// Stand-in for the Unity engine's player loop (UnityEngine): EngineHost (the host's handle that drives frames),
// the main-thread SynchronizationContext, Time, coroutines and their yield instructions, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float DeltaTime = 1f / 30f;
        public static event Action OnFrame;
        // Host extras: where log lines go (level: Log/Warning/Error/Exception), and whether they are printed.
        public static event Action<string, string> OnLog;
        public static bool LogToConsole = true;
        // Host extra: wall-clock seconds Frame lets pass per engine second (0: frames run back to back; 1: real time),
        // so that outside work (HTTP, files, threads) gets wall time to answer while frames run.
        public static float Pace;
        private static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
        private static double _lastFrameEnd;

        private static readonly MainThreadContext Context = new MainThreadContext();
        private static readonly ConcurrentQueue<(SendOrPostCallback, object, ManualResetEventSlim)> Queue = new ConcurrentQueue<(SendOrPostCallback, object, ManualResetEventSlim)>();
        private static int _frameThread = -1;
        internal static bool InFrame;

        public static SynchronizationContext MainContext => Context;
        public static void Post(Action action) => Queue.Enqueue((_ => action(), null, null));

        public static void Frame()
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Context);
            _frameThread = Environment.CurrentManagedThreadId;
            InFrame = true;
            try
            {
                Time.Advance(DeltaTime);
                Input.BeginFrame();
                Pump();
                MonoBehaviour[] live = Behaviours();
                foreach (MonoBehaviour b in live)
                    if (Runs(b) && !b._started) { b._started = true; Messages.Send(b, "Start"); }
                Each(live, "FixedUpdate");
                Each(live, "Update");
                Coroutines.Step(false);
                RaiseOnFrame();
                Each(live, "LateUpdate");
                Coroutines.Step(true);
                Lifecycle.FlushDestroy();
                Pump();
            }
            finally
            {
                InFrame = false;
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            double wait = _lastFrameEnd + DeltaTime * Pace - Clock.Elapsed.TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            _lastFrameEnd = Clock.Elapsed.TotalSeconds;
        }

        private static void RaiseOnFrame()
        {
            if (OnFrame == null) return;
            foreach (Action a in OnFrame.GetInvocationList())
                try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        private static MonoBehaviour[] Behaviours() => Lifecycle.SceneObjects().SelectMany(g => g._components).OfType<MonoBehaviour>().ToArray();
        private static bool Runs(MonoBehaviour b) => !b._destroyed && b._enabled && b._awoken && b._go.activeInHierarchy;
        private static void Each(MonoBehaviour[] live, string message)
        {
            foreach (MonoBehaviour b in live)
                if (b._started && Runs(b)) Messages.Send(b, message);
        }

        // Runs what was queued before this call (items queued meanwhile wait for the next pump, as Unity does).
        private static void Pump()
        {
            for (int n = Queue.Count; n > 0 && Queue.TryDequeue(out var item); n--)
            {
                try { item.Item1(item.Item2); }
                catch (Exception e) { Debug.LogException(e); }
                finally { item.Item3?.Set(); }
            }
        }

        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - DeltaTime * 0.001f;
            while (Time.unscaledTime < end) Frame();
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end) return false;
                Frame();
            }
            return true;
        }

        public static void SetApplicationPause(bool paused)
        {
            foreach (MonoBehaviour b in Behaviours().Where(b => b._awoken)) Messages.Send(b, "OnApplicationPause", paused);
        }

        public static void Reset()
        {
            Lifecycle.Reset();
            Coroutines.Clear();
            while (Queue.TryDequeue(out var item)) item.Item3?.Set();
            OnFrame = null;
            Time.Reset();
            Input.Reset();
            Resources.Clear();
            AssetBundle.Clear();
            DG.Tweening.DOTween.Clear();
        }

        public static void PointerDown(Vector2 screen) => Input.Enqueue(Input.Kind.Down, screen, KeyCode.None);
        public static void PointerMove(Vector2 screen) => Input.Enqueue(Input.Kind.Move, screen, KeyCode.None);
        public static void PointerUp(Vector2 screen) => Input.Enqueue(Input.Kind.Up, screen, KeyCode.None);
        public static void KeyDown(KeyCode key) => Input.Enqueue(Input.Kind.Key, default, key);

        internal static void Log(string level, string message)
        {
            OnLog?.Invoke(level, message);
            if (!LogToConsole) return;
            if (level == "Log") Console.WriteLine(message);
            else Console.Error.WriteLine($"{level}: {message}");
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Queue.Enqueue((d, state, null));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Environment.CurrentManagedThreadId == _frameThread || _frameThread == -1) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Queue.Enqueue((d, state, done));
                    done.Wait();
                }
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledTime += dt;
            deltaTime = dt;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = 0;
            frameCount = 0;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    // Base of the engine's asynchronous operations (web requests, bundle loads): done flag, progress, completed event.
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;
        public bool isDone { get; private set; }
        public float progress { get; protected internal set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else _completed += value; }
            remove => _completed -= value;
        }
        protected internal void Finish()
        {
            if (isDone) return;
            isDone = true;
            progress = 1f;
            _completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator _root;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal MonoBehaviour _owner;
        internal object _waitFor;
        internal float _resumeAt;
        internal int _advancedFrame;
        internal bool _done;
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { _root = routine, _owner = owner };
            c._stack.Push(routine);
            owner._coroutines.Add(c);
            Running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            c._done = true;
            c._stack.Clear();
            c._owner?._coroutines.Remove(c);
            Running.Remove(c);
        }

        internal static void Clear()
        {
            foreach (Coroutine c in Running.ToArray()) Stop(c);
        }

        // Resumes the coroutines whose wait is over (endOfFrame: only those waiting for the end of the frame).
        internal static void Step(bool endOfFrame)
        {
            foreach (Coroutine c in Running.ToArray())
            {
                if (c._done) continue;
                if (c._owner == null || c._owner._destroyed || !c._owner._go.activeInHierarchy) { Stop(c); continue; }
                bool eof = c._waitFor is WaitForEndOfFrame;
                if (eof != endOfFrame || (!eof && c._advancedFrame == Time.frameCount)) continue;
                if (Ready(c)) Advance(c);
            }
        }

        private static bool Ready(Coroutine c)
        {
            switch (c._waitFor)
            {
                case WaitForSeconds _: return Time.time >= c._resumeAt;
                case Coroutine inner: return inner._done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        private static void Advance(Coroutine c)
        {
            c._waitFor = null;
            c._advancedFrame = Time.frameCount;
            while (!c._done && c._stack.Count > 0)
            {
                IEnumerator top = c._stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(c);
                    return;
                }
                if (c._done) return;
                if (!more) { c._stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c._stack.Push(nested); continue; }
                if (y is WaitForSeconds w) c._resumeAt = Time.time + w._seconds;
                c._waitFor = y;
                return;
            }
            Stop(c);
        }
    }
}
