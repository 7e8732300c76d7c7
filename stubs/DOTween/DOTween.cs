// Stand-in for DOTween (DG.Tweening): Transform tweens and sequences, advanced on Engine.AfterUpdate by Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Imitates DOTween's Transform moves, scales and shakes, and its sequences. Each update adds
    /// Time.deltaTime to every listed tween and drops the ones that are killed or done. A tween put
    /// in a sequence leaves that list and runs on the sequence's clock.
    /// </summary>
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic }
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public interface IDOTweenInit { IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity); }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal object target;
        internal float delay, duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, started, killed, completed, nested;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;
        internal bool IsActive => !killed && !completed;

        /// <summary>Moves the tween to time t (delay included); returns true once it is over.</summary>
        internal bool Goto(float t)
        {
            if (killed) return true;
            if (target is UnityEngine.Object o && o == null) { killed = true; return true; }
            elapsed = Math.Min(t, FullDuration);
            if (elapsed < delay && !started) return false;
            if (!started) { started = true; Startup(); }
            float lt = Math.Max(0f, elapsed - delay), inLoop = duration;
            int loop = 0;
            if (duration > 0f)
            {
                loop = (int)(lt / duration);
                inLoop = lt - loop * duration;
                if (loops >= 0 && loop >= loops) { loop = loops - 1; inLoop = duration; }
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) inLoop = duration - inLoop;
            Apply(inLoop);
            if (elapsed < FullDuration || completed) return completed;
            completed = true;
            onComplete?.Invoke();
            return true;
        }

        internal abstract void Startup();
        internal abstract void Apply(float timeInLoop);

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
                default: return 1f - (1f - t) * (1f - t);   // OutQuad, DOTween's default ease
            }
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>A Vector3 tween on a getter/setter pair; endValue is made absolute at startup when relative.</summary>
    internal sealed class Vector3Tweener : Tweener
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        Vector3 start, end;
        internal Vector3Tweener(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration)
        {
            this.target = target; this.getter = getter; this.setter = setter; this.end = end; this.duration = duration;
        }
        internal override void Startup() { start = getter(); if (relative) end += start; }
        internal override void Apply(float t)
        {
            float f = duration > 0f ? Evaluate(ease, t / duration) : 1f;
            setter(start + (end - start) * f);
        }
    }

    /// <summary>A shake of the local position: random offsets around the start, smaller towards the end, back to the start at the end.</summary>
    internal sealed class ShakeTweener : Tweener
    {
        readonly Transform tr;
        readonly Vector3 strength;
        readonly int vibrato;
        readonly bool fadeOut;
        Vector3 start;
        Vector3[] points;
        internal ShakeTweener(Transform tr, float duration, Vector3 strength, int vibrato, bool fadeOut)
        {
            target = tr; this.tr = tr; this.duration = duration; this.strength = strength; this.vibrato = vibrato; this.fadeOut = fadeOut;
            ease = Ease.Linear;
        }
        internal override void Startup()
        {
            start = tr.localPosition;
            int n = Math.Max(2, (int)(vibrato * duration));
            points = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                float k = fadeOut ? (float)(n - i) / n : 1f;
                points[i] = new Vector3(UnityEngine.Random.Range(-1f, 1f) * strength.x, UnityEngine.Random.Range(-1f, 1f) * strength.y,
                    UnityEngine.Random.Range(-1f, 1f) * strength.z) * k;
            }
        }
        internal override void Apply(float t)
        {
            int n = points.Length - 1;
            float p = duration > 0f ? Math.Clamp(t / duration, 0f, 1f) * n : n;
            int i = Math.Min((int)p, n - 1);
            tr.localPosition = start + points[i] + (points[i + 1] - points[i]) * (p - i);
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        internal float lastAt;
        internal Sequence() { ease = Ease.Linear; }
        internal override void Startup() { }
        internal override void Apply(float t)
        {
            foreach (var (at, tween) in items)
                if (tween.started || t >= at) tween.Goto(t - at);
        }
        internal Sequence Insert(float at, Tween t)
        {
            DOTween.tweens.Remove(t);
            t.nested = true;
            items.Add((at, t));
            lastAt = at;
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        sealed class Init_ : IDOTweenInit { public IDOTweenInit SetCapacity(int t, int s) => this; }

        static DOTween()
        {
            Engine.AfterUpdate += Update;
            Engine.Resetting += () => tweens.Clear();
        }

        internal static T Add<T>(T t) where T : Tween { tweens.Add(t); return t; }

        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
                if (t.killed || t.Goto(t.elapsed + Time.deltaTime)) tweens.Remove(t);
        }

        /// <summary>
        /// All three arguments are ignored here, and SetCapacity does nothing; DOTween's Init
        /// applies them as its global settings.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => new Init_();
        public static Sequence Sequence() => Add(new Sequence());
        /// <summary>
        /// destroy is ignored in this stub; in DOTween it also destroys DOTween's own object and
        /// resets its initialization.
        /// </summary>
        public static void Clear(bool destroy = false) { foreach (Tween t in tweens) t.killed = true; tweens.Clear(); }
        public static int KillAll(bool complete = false) => Kill(null, complete);

        /// <summary>Kills the running tweens with that target (all when null); returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (t.IsActive && (targetOrId == null || Equals(t.target, targetOrId))) { t.Kill(complete); n++; }
            return n;
        }

        /// <summary>
        /// alsoCheckIfIsPlaying is ignored here, so any live tween counts; in DOTween, passing true
        /// leaves paused tweens out.
        /// </summary>
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) =>
            tweens.Exists(t => t.IsActive && Equals(t.target, targetOrId));
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored here; in DOTween it rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Add(new Vector3Tweener(target, () => target.position, v => target.position = v, endValue, duration));
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Add(new Vector3Tweener(target, () => target.localPosition, v => target.localPosition = v, endValue, duration));
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOTween.Add(new Vector3Tweener(target, () => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration));
        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            DOTween.Add(new Vector3Tweener(target, () => new Vector3(target.localScale.x, 0f, 0f),
                v => { Vector3 s = target.localScale; s.x = v.x; target.localScale = s; }, new Vector3(endValue, 0f, 0f), duration));
        /// <summary>
        /// randomness and snapping are ignored in this stub, and each axis is offset independently;
        /// DOTween uses randomness to vary the shake direction and snapping to round positions to
        /// whole numbers.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            DOTween.Add(new ShakeTweener(target, duration, strength, vibrato, fadeOut));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { t.relative = isRelative; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static Sequence Append(this Sequence s, Tween t) => s.Insert(s.duration, t);
        public static Sequence Join(this Sequence s, Tween t) => s.Insert(s.lastAt, t);
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; s.lastAt = s.duration; return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween; with complete it first jumps to its end (OnComplete is called).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete && !t.completed && t.loops >= 0) t.Goto(t.FullDuration);
            t.killed = true;
        }
        public static void Complete(this Tween t) { if (t != null && !t.killed && t.loops >= 0) t.Goto(t.FullDuration); }
        public static bool IsActive(this Tween t) => t != null && t.IsActive;
    }
}
