// Stand-in for DOTween (DG.Tweening): tweens and sequences that interpolate over engine time. Every live tween is
// advanced once per engine frame (EngineHost.OnFrame) by Time.deltaTime; a tween created outside a frame starts on
// the next one. Loops (Restart/Yoyo), eases, autoKill, pause/play/restart/complete/kill; a destroyed target stops it.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InBack, OutBack }

    public enum LoopType { Restart, Yoyo }

    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal object target;
        internal float duration, position, elapsed;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease;
        internal bool autoKill = true, playing = true, started, complete, killed;
        internal Sequence parent;
        internal bool activeInParent, doneInParent;

        protected Tween(float duration, object target, Ease ease)
        {
            this.duration = Math.Max(0f, duration);
            this.target = target;
            this.ease = ease;
            DOTween.Register(this);
        }

        internal float FullDuration => duration * Math.Max(1, loops);
        internal bool TargetDestroyed => target is Object o && !o;

        internal virtual void Startup() { }
        internal abstract void Render(float easedT);

        public bool IsPlaying() => !killed && playing && !complete;
        public float Elapsed(bool includeLoops = true) => includeLoops ? elapsed : position;

        public void Pause()
        {
            if (!killed && parent == null) playing = false;
        }

        public void Play()
        {
            if (!killed && parent == null) playing = true;
        }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) Complete();
            killed = true;
            playing = false;
        }

        public void Complete()
        {
            if (killed || complete || parent != null || loops < 0) return;
            Advance(float.PositiveInfinity);
        }

        public void Restart(bool includeDelay = true)
        {
            if (killed || parent != null) return;
            if (started) Goto(0f, 0);
            position = elapsed = 0f;
            completedLoops = 0;
            complete = false;
            playing = true;
        }

        // Moves a root tween forward by dt seconds: start-up, loop ends, completion and autoKill.
        internal void Advance(float dt)
        {
            if (killed || complete) return;
            if (!started)
            {
                started = true;
                Startup();
            }
            while (true)
            {
                if (position + dt < duration)
                {
                    position += dt;
                    elapsed += dt;
                    Goto(position, completedLoops);
                    return;
                }
                dt -= duration - position;
                elapsed += duration - position;
                position = duration;
                Goto(duration, completedLoops);
                if (killed) return;
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops)
                {
                    complete = true;
                    playing = false;
                    onComplete?.Invoke();
                    if (autoKill && complete) Kill();
                    return;
                }
                position = 0f;
                Goto(0f, completedLoops);
                if (killed || duration <= 0f) return;
            }
        }

        internal void Goto(float pos, int loopIndex)
        {
            float t = duration > 0f ? pos / duration : 1f;
            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1) t = 1f - t;
            Render(Easing.Evaluate(ease, t));
        }

        // Renders a nested tween at local time (0..FullDuration), loops included.
        internal void GotoFull(float local)
        {
            int n = Math.Max(1, loops);
            if (duration <= 0f || local >= duration * n)
            {
                Goto(duration, n - 1);
                return;
            }
            int loop = (int)(local / duration);
            Goto(local - loop * duration, loop);
        }
    }

    public abstract class Tweener : Tween
    {
        protected Tweener(float duration, object target) : base(duration, target, Ease.OutQuad) { }
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly T _end;
        private T _start;

        internal ValueTweener(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
            : base(duration, target)
        {
            _getter = getter;
            _setter = setter;
            _end = end;
            _lerp = lerp;
        }

        internal override void Startup() => _start = _getter();

        internal override void Render(float easedT)
        {
            if (TargetDestroyed)
            {
                Kill();
                return;
            }
            _setter(_lerp(_start, _end, easedT));
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> _items = new List<(float, Tween)>();
        private float _lastInsertAt, _lastTime;

        internal Sequence() : base(0f, null, Ease.Linear) { }

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence Join(Tween t) => Insert(_lastInsertAt, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            _lastInsertAt = atPosition;
            if (t == null || t.killed || t.parent != null || started) return this;
            t.parent = this;
            t.playing = false;
            if (t.loops < 0) t.loops = 1;
            float at = atPosition;
            int index = _items.Count;
            while (index > 0 && _items[index - 1].at > at) index--;
            _items.Insert(index, (at, t));
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        internal override void Render(float easedT)
        {
            float time = easedT * duration;
            bool forward = time >= _lastTime;
            _lastTime = time;
            for (int k = 0; k < _items.Count; k++)
            {
                var (at, child) = _items[forward ? k : _items.Count - 1 - k];
                if (child.killed) continue;
                if (child.TargetDestroyed)
                {
                    child.Kill();
                    continue;
                }
                float local = time - at;
                if (local < 0f || (local == 0f && !child.activeInParent && !forward))
                {
                    if (child.activeInParent) child.GotoFull(0f);
                    child.activeInParent = child.doneInParent = child.playing = false;
                    continue;
                }
                if (!child.started)
                {
                    child.started = true;
                    child.Startup();
                }
                child.activeInParent = true;
                float full = child.FullDuration;
                child.GotoFull(Math.Min(local, full));
                child.playing = local < full;
                if (local >= full && !child.doneInParent)
                {
                    child.doneInParent = true;
                    child.onComplete?.Invoke();
                }
                else if (local < full) child.doneInParent = false;
                if (killed) return;
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> Tweens = new List<Tween>();

        internal static void Clear() => Tweens.Clear();

        internal static void Register(Tween tween)
        {
            Tweens.Add(tween);
            EngineHost.OnFrame -= Update;
            EngineHost.OnFrame += Update;
        }

        private static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween tween in Tweens.ToArray())
            {
                if (tween.parent != null || tween.killed || !tween.playing || tween.complete) continue;
                if (tween.TargetDestroyed)
                {
                    tween.Kill();
                    continue;
                }
                try
                {
                    tween.Advance(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            Tweens.RemoveAll(t => t.killed || t.parent != null);
        }

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            new ValueTweener<float>(null, getter, setter, endValue, duration, Lerp.Float);

        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration) =>
            new ValueTweener<float>(null, () => startValue, setter, endValue, duration, Lerp.Float);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (!t.started && t.parent == null)
            {
                t.loops = loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    internal static class Easing
    {
        private const float C1 = 1.70158f, C3 = C1 + 1f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(1 - Math.Cos(Math.PI * t)) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
                case Ease.InBack: return C3 * t * t * t - C1 * t * t;
                case Ease.OutBack: return 1f + C3 * (t - 1f) * (t - 1f) * (t - 1f) + C1 * (t - 1f) * (t - 1f);
                default: return t * (2f - t); // OutQuad, DOTween's default ease
            }
        }
    }

    internal static class Lerp
    {
        internal static float Float(float a, float b, float t) => a + (b - a) * t;
        internal static Vector2 V2(Vector2 a, Vector2 b, float t) => new Vector2(Float(a.x, b.x, t), Float(a.y, b.y, t));
        internal static Vector3 V3(Vector3 a, Vector3 b, float t) =>
            new Vector3(Float(a.x, b.x, t), Float(a.y, b.y, t), Float(a.z, b.z, t));
        internal static Color Col(Color a, Color b, float t) =>
            new Color(Float(a.r, b.r, t), Float(a.g, b.g, t), Float(a.b, b.b, t), Float(a.a, b.a, t));

        // A point on the path start -> waypoints at t (0..1), spaced by segment length; Catmull-Rom or straight.
        internal static Vector3 Path(Vector3 start, Vector3[] waypoints, float t, PathType type)
        {
            var p = new List<Vector3> { start };
            p.AddRange(waypoints);
            if (p.Count < 2) return start;
            var lengths = new float[p.Count - 1];
            float total = 0f;
            for (int i = 0; i < lengths.Length; i++)
            {
                float dx = p[i + 1].x - p[i].x, dy = p[i + 1].y - p[i].y, dz = p[i + 1].z - p[i].z;
                total += lengths[i] = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
            }
            float s = Math.Clamp(t, 0f, 1f) * total;
            int seg = 0;
            while (seg < lengths.Length - 1 && s > lengths[seg])
            {
                s -= lengths[seg];
                seg++;
            }
            float f = lengths[seg] > 0f ? Math.Clamp(s / lengths[seg], 0f, 1f) : 1f;
            Vector3 p1 = p[seg], p2 = p[seg + 1];
            if (type == PathType.Linear) return V3(p1, p2, f);
            Vector3 p0 = seg > 0 ? p[seg - 1] : p1, p3 = seg + 2 < p.Count ? p[seg + 2] : p2;
            float CatmullRom(float a, float b, float c, float d) =>
                0.5f * (2f * b + (c - a) * f + (2f * a - 5f * b + 4f * c - d) * f * f + (3f * b - a - 3f * c + d) * f * f * f);
            return new Vector3(CatmullRom(p0.x, p1.x, p2.x, p3.x), CatmullRom(p0.y, p1.y, p2.y, p3.y),
                CatmullRom(p0.z, p1.z, p2.z, p3.z));
        }
    }
}
