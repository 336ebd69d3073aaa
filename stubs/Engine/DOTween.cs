// Stand-in for the DOTween package (DG.Tweening): tweens and sequences that advance with the frame loop by Time.deltaTime and call OnComplete.
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal float duration;
        internal float position;
        internal bool active = true;
        internal bool playing = true;
        internal bool isComplete;
        internal bool isSequenced;
        internal TweenCallback onComplete;

        // Sets the target to the state at this time from the start (0 to duration).
        internal abstract void Render(float time);

        internal void Complete()
        {
            if (isComplete) return;
            isComplete = true;
            playing = false;
            if (onComplete != null) onComplete();
        }

        internal void Advance(float deltaTime)
        {
            if (!active || !playing || isComplete) return;
            position = Math.Min(duration, position + deltaTime);
            Render(position);
            if (position >= duration) Complete();
        }

        internal virtual void Kill() { active = false; playing = false; }
    }

    public class Tweener : Tween
    {
        private readonly Action capture;
        private readonly Action<float> apply;
        private readonly bool eased;
        private bool started;

        internal Tweener(float duration, Action capture, Action<float> apply, bool eased = true)
        {
            this.duration = duration;
            this.capture = capture;
            this.apply = apply;
            this.eased = eased;
        }

        // The start value is taken when the tween first runs; the ease is DOTween's default, OutQuad (a punch runs on raw time).
        internal override void Render(float time)
        {
            if (!started)
            {
                started = true;
                capture();
            }
            float t = duration > 0f ? Math.Min(1f, time / duration) : 1f;
            apply(eased ? -t * (t - 2f) : t);
        }
    }

    public sealed class Sequence : Tween
    {
        private class Entry
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Entry> entries = new List<Entry>();
        private float lastAppendAt;

        internal Sequence() { }

        internal void Add(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                tween.isSequenced = true;
                duration = Math.Max(duration, at + tween.duration);
            }
            else
            {
                duration = Math.Max(duration, at);
            }
            entries.Add(new Entry { at = at, tween = tween, callback = callback });
        }

        internal void Append(Tween tween)
        {
            lastAppendAt = duration;
            Add(duration, tween, null);
        }

        internal void Join(Tween tween) { Add(lastAppendAt, tween, null); }

        internal void AppendInterval(float interval) { duration += interval; }

        // Parts run in the order they were added, each from its own start time.
        internal override void Render(float time)
        {
            foreach (var e in entries.ToArray())
            {
                if (time < e.at) continue;
                if (e.callback != null)
                {
                    if (!e.fired)
                    {
                        e.fired = true;
                        e.callback();
                    }
                    continue;
                }
                if (!e.tween.active || e.tween.isComplete) continue;
                e.tween.position = Math.Min(e.tween.duration, time - e.at);
                e.tween.Render(e.tween.position);
                if (e.tween.position >= e.tween.duration) e.tween.Complete();
            }
        }

        internal override void Kill()
        {
            base.Kill();
            foreach (var e in entries)
                if (e.tween != null) e.tween.Kill();
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> running = new List<Tween>();
        private static bool hooked;

        // Tweens play from the next frame on, and leave the list once complete or killed.
        internal static T Run<T>(T tween) where T : Tween
        {
            if (!hooked)
            {
                hooked = true;
                StandInLoop.Register(Update, running.Clear);
            }
            running.Add(tween);
            return tween;
        }

        // A tween that throws is logged and killed, as DOTween's safe mode does.
        private static void Update()
        {
            foreach (var t in running.ToArray())
            {
                if (t.isSequenced) continue;
                try
                {
                    t.Advance(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.Kill();
                }
            }
            running.RemoveAll(t => t.isSequenced || !t.active || t.isComplete);
        }

        internal static Tweener To<T>(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return Run(new Tweener(duration, () => start = getter(), t => setter(lerp(start, endValue, t))));
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return To(() => getter(), v => setter(v), endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return To(() => getter(), v => setter(v), endValue, duration, Color.Lerp);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return To(() => getter(), v => setter(v), endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return To(() => getter(), v => setter(v), endValue, duration, Vector3.Lerp);
        }

        public static Sequence Sequence() { return Run(new Sequence()); }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored in this stub, unlike DOTween, which rounds the tweened
        /// values to whole numbers when snapping is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.position, v => target.position = v, endValue, duration);
        }

        /// <summary>
        /// As in DOMove, snapping is ignored here, whereas DOTween rounds the values to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        /// <summary>
        /// The mode argument is ignored here and the rotation always blends by Quaternion.Lerp,
        /// unlike DOTween, where FastBeyond360 and the two add modes change the path the rotation
        /// takes.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.To(() => target.rotation, v => target.rotation = v, Quaternion.Euler(endValue), duration, Quaternion.Lerp);
        }

        // LocalAxisAdd turns by the given angles about the local axes, from wherever the rotation starts.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // Only LocalAxisAdd is handled. Fast, FastBeyond360 and WorldAxisAdd all fall through
            // to the plain blend toward the target, whereas DOTween gives each of them its own
            // path.
            if (mode == RotateMode.LocalAxisAdd)
            {
                Quaternion start = default(Quaternion);
                return DOTween.Run(new Tweener(duration, () => start = target.localRotation,
                    t => target.localRotation = start * Quaternion.Euler(endValue * t)));
            }
            return DOTween.To(() => target.localRotation, v => target.localRotation = v, Quaternion.Euler(endValue), duration, Quaternion.Lerp);
        }

        // Swings the scale by punch and back, vibrato times, ending where it started.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = default(Vector3);
            // Elasticity is ignored in this stub, and the swing just dies off linearly with time.
            // In DOTween, elasticity sets how far the scale goes back past its start on each
            // swing.
            return DOTween.Run(new Tweener(duration, () => start = target.localScale, t =>
            {
                target.localScale = start + punch * ((float)Math.Sin(t * Math.PI * Math.Max(1, vibrato)) * (1f - t));
            }, false));
        }

        /// <summary>
        /// Snapping is ignored here too, unlike DOTween, which rounds the anchored position when it
        /// is true.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, v => target.color = v, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) { s.Append(t); return s; }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Add(s.duration, null, callback); return s; }

        public static Sequence AppendInterval(this Sequence s, float interval) { s.AppendInterval(interval); return s; }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t, null); return s; }

        public static Sequence Join(this Sequence s, Tween t) { s.Join(t); return s; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        // Stops the tween where it is, or first sends it to its end (calling OnComplete) when complete is true.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete && !t.isComplete)
            {
                t.position = t.duration;
                t.Render(t.duration);
                t.Complete();
            }
            t.Kill();
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.isComplete) t.playing = true;
            return t;
        }

        public static bool IsPlaying(this Tween t) { return t.active && t.playing && !t.isComplete; }

        // For a coroutine to yield on: ends when the tween completes or is killed.
        public static IEnumerator WaitForCompletion(this Tween t)
        {
            while (t.active && !t.isComplete) yield return null;
        }
    }
}
