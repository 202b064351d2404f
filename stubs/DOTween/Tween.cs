// Stand-in for the DOTween tweening plug-in (not that library): the tween, tweener and sequence
// types this game calls. Tweens are driven by DOTween's frame update (DOTween.cs), in scaled time.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear }

    public enum RotateMode { FastBeyond360 }

    public abstract class Tween
    {
        // A field, not an event: callers assign it with = and add to it with +=.
        public TweenCallback onComplete;

        internal UnityEngine.Object m_target;
        internal Sequence m_owner;
        internal bool m_active = true, m_paused, m_started, m_completed, m_autoKill = true;
        internal float m_delay, m_duration, m_elapsed;
        internal int m_loops = 1, m_loop;
        internal Func<float, float> m_ease = p => p * (2f - p); // out-quad unless an ease is set

        /// <summary>True while alive (playing, paused or waiting); false once killed or auto-killed.</summary>
        public bool active { get { return m_active; } }

        internal float FullDuration { get { return m_loops < 0 ? float.PositiveInfinity : m_delay + m_duration * m_loops; } }

        internal virtual bool TargetGone { get { return m_target == null; } }
        internal abstract void Startup();
        // Puts the target in its state at `time` (0..duration, or past it for the end) of loop `loop`.
        internal abstract void ApplyLoop(int loop, float time);

        internal virtual void Stop() { m_active = false; }

        internal virtual void Rewind()
        {
            m_elapsed = 0f;
            m_loop = 0;
            m_completed = false;
        }

        internal void DoRestart(bool includeDelay)
        {
            if (!m_active) return;
            Rewind();
            if (!includeDelay) m_elapsed = m_delay;
            m_paused = false;
            if (m_started) ApplyLoop(0, 0f);
        }

        /// <summary>Moves the tween to `elapsed` seconds after it began (delay included).</summary>
        internal void Goto(float elapsed)
        {
            if (!m_active || m_completed) return;
            if (TargetGone)
            {
                // Safe mode: a tween whose target was destroyed stops instead of throwing.
                (m_owner ?? (Tween)this).Stop();
                return;
            }
            m_elapsed = elapsed;
            if (elapsed < m_delay) return;
            if (!m_started)
            {
                m_started = true;
                Startup();
            }
            float t = elapsed - m_delay;
            if (m_loops >= 0 && t >= m_duration * m_loops)
            {
                ApplyLoop(m_loops - 1, float.PositiveInfinity);
                m_completed = true;
                if (m_autoKill && m_owner == null) Stop();
                onComplete?.Invoke();
                return;
            }
            if (m_duration <= 0f)
            {
                ApplyLoop(0, 0f);
                return;
            }
            int loop = (int)(t / m_duration);
            ApplyLoop(loop, t - loop * m_duration);
        }
    }

    public abstract class Tweener : Tween
    {
        public abstract Tweener ChangeStartValue(object newStartValue);
    }

    /// <summary>A tweener that moves one value of its target from a start value to an end value.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> m_get;
        private readonly Action<T> m_set;
        private readonly Func<T, T, float, T> m_lerp;
        private readonly T m_end;
        private T m_start;
        private bool m_startSet;

        internal ValueTweener(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            m_target = target;
            m_get = get;
            m_set = set;
            m_end = end;
            m_duration = duration;
            m_lerp = lerp;
        }

        internal override void Startup()
        {
            if (!m_startSet) m_start = m_get();
        }

        internal override void ApplyLoop(int loop, float time)
        {
            m_set(m_lerp(m_start, m_end, m_ease(m_duration > 0f ? Math.Min(time / m_duration, 1f) : 1f)));
        }

        public override Tweener ChangeStartValue(object newStartValue)
        {
            m_start = (T)newStartValue;
            m_startSet = true;
            return this;
        }
    }

    /// <summary>Plays its appended tweens one after another; each nested tween still fires its own onComplete.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> m_items = new List<Tween>();
        private readonly List<float> m_starts = new List<float>();

        internal Sequence() { }

        internal void Add(Tween t)
        {
            t.m_owner = this;
            DOTween.s_running.Remove(t);
            m_starts.Add(m_duration);
            m_items.Add(t);
            m_duration += t.FullDuration;
        }

        internal override bool TargetGone
        {
            get
            {
                foreach (var t in m_items)
                    if (t.TargetGone) return true;
                return false;
            }
        }

        internal override void Startup() { }

        internal override void ApplyLoop(int loop, float time)
        {
            if (loop != m_loop)
            {
                // Finish the loop that was running, then start every nested tween over.
                Drive(float.PositiveInfinity);
                foreach (var t in m_items) t.Rewind();
                m_loop = loop;
            }
            Drive(time);
        }

        private void Drive(float time)
        {
            for (int i = 0; i < m_items.Count && m_active; i++)
            {
                if (time < m_starts[i]) break;
                float local = time - m_starts[i];
                m_items[i].Goto(local >= m_items[i].FullDuration ? float.PositiveInfinity : local);
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            foreach (var t in m_items) t.Rewind();
        }

        internal override void Stop()
        {
            base.Stop();
            foreach (var t in m_items) t.Stop();
        }
    }
}
