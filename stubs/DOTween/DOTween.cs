// Stand-in for the DOTween tweening plug-in (not that library): the static entry point, the
// settings and control extensions, and the shortcuts this game calls. Running tweens advance once
// per frame on the engine stand-in's tick, in scaled time, so nothing ends inside the call that
// starts it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static readonly List<Tween> s_running = new List<Tween>();

        static DOTween()
        {
            EngineHost.Tick += Update;
            EngineHost.ResetDone += () =>
            {
                foreach (var t in s_running) t.Stop();
                s_running.Clear();
            };
        }

        /// <summary>A new empty sequence; it plays on its own from the next frame.</summary>
        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static T Add<T>(T t) where T : Tween
        {
            s_running.Add(t);
            return t;
        }

        private static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in s_running.ToArray())
            {
                if (t.m_active && !t.m_paused && t.m_owner == null) t.Goto(t.m_elapsed + dt);
            }
            s_running.RemoveAll(t => !t.m_active);
        }

        internal static int ForTarget(Component target, Action<Tween> action)
        {
            int count = 0;
            foreach (var t in s_running.ToArray())
            {
                if (t.m_active && ReferenceEquals(t.m_target, target))
                {
                    action(t);
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>Settings and control; all accept a null tween and then do nothing.</summary>
    public static class TweenControl
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.m_ease = p => p; // Ease.Linear, the only ease the game names
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            // A null curve keeps the default ease.
            if (t != null && animCurve != null) t.m_ease = animCurve.Evaluate;
            return t;
        }

        /// <summary>-1 loops for ever; each loop restarts from the start value.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null) t.m_loops = loops;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null) t.m_autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null) t.m_delay = delay;
            return t;
        }

        /// <summary>Adds the tween at the end of the sequence; the sequence then drives it.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && t != null) s.Add(t);
            return s;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null) t.m_paused = false;
            return t;
        }

        /// <summary>Stops the tween where it is, without calling onComplete.</summary>
        public static void Kill(this Tween t)
        {
            if (t != null) t.Stop();
        }

        /// <summary>Plays a live tween again from its start value.</summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t != null) t.DoRestart(includeDelay);
        }
    }

    /// <summary>Tweens of one value of a component, started at once and recorded against the component.</summary>
    public static class ComponentTweens
    {
        private static Tweener Make<T>(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            return DOTween.Add(new ValueTweener<T>(target, get, set, end, duration, lerp));
        }

        private static float Lerp(float a, float b, float p) { return a + (b - a) * p; }
        private static Vector2 Lerp(Vector2 a, Vector2 b, float p) { return a + (b - a) * p; }
        private static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return a + (b - a) * p; }
        private static Color Lerp(Color a, Color b, float p)
        {
            return new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p));
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Lerp);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, Lerp);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.position, v => target.position = v, endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp);
        }

        /// <summary>FastBeyond360: the Euler angles move straight to the end value, so 0 to 360 is one full turn.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return Make(target, () => EulerAngles(target.localRotation), v => target.localRotation = Quaternion.Euler(v), endValue, duration, Lerp);
        }

        // Euler angles (degrees, 0..360) of a rotation, in the engine's z-x-y order.
        private static Vector3 EulerAngles(Quaternion q)
        {
            double m12 = 2.0 * (q.y * q.z - q.w * q.x), m02 = 2.0 * (q.x * q.z + q.w * q.y);
            double m22 = 1.0 - 2.0 * (q.x * q.x + q.y * q.y), m10 = 2.0 * (q.x * q.y + q.w * q.z);
            double m11 = 1.0 - 2.0 * (q.x * q.x + q.z * q.z);
            Func<double, float> deg = r => (float)((r * 180.0 / Math.PI + 360.0) % 360.0);
            return new Vector3(deg(Math.Asin(Math.Max(-1.0, Math.Min(1.0, -m12)))), deg(Math.Atan2(m02, m22)), deg(Math.Atan2(m10, m11)));
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            return Make(target, () => target.value, v => target.value = v, endValue, duration, Lerp);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Make(target, () => target.color, v => target.color = v, endValue, duration, Lerp);
        }

        /// <summary>Kills the tweens started on this component (without onComplete); returns how many.</summary>
        public static int DOKill(this Component target)
        {
            return DOTween.ForTarget(target, t => t.Stop());
        }

        /// <summary>Pauses the tweens started on this component; returns how many.</summary>
        public static int DOPause(this Component target)
        {
            return DOTween.ForTarget(target, t => t.m_paused = true);
        }
    }
}
