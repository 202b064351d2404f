// Stand-in for the SuperInvoke delayed-call plug-in (not that library): the calls this game makes.
// Jobs wait in scaled time on the engine stand-in's frame tick, so an action never runs inside
// the call that schedules it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JacobGames.SuperInvoke
{
    public interface IJob
    {
        /// <summary>Cancels the job; harmless once it has run or been killed.</summary>
        void Kill();
    }

    public static class SuperInvoke
    {
        private sealed class Job : IJob
        {
            internal Action m_action;
            internal string m_tag;
            internal float m_timeLeft;
            internal float m_repeatRate;
            internal int m_runsLeft; // -1: for ever
            internal bool m_done;

            public void Kill() { m_done = true; }
        }

        private static readonly List<Job> s_jobs = new List<Job>();

        static SuperInvoke()
        {
            EngineHost.Tick += Update;
            EngineHost.ResetDone += KillAll;
        }

        /// <summary>Nothing to set up here: the jobs run on the engine's frame tick.</summary>
        public static void Init(bool flag) { }

        public static IJob Run(Action method, float delay)
        {
            return Add(method, delay, 0f, 1, null);
        }

        public static IJob Run(float delay, Action method)
        {
            return Add(method, delay, 0f, 1, null);
        }

        /// <summary>Runs after delay, then every repeatRate seconds, repetitions times in all (-1: until killed).</summary>
        public static IJob RunRepeat(float delay, float repeatRate, int repetitions, string tag, Action method)
        {
            return Add(method, delay, repeatRate, repetitions, tag);
        }

        public static void Kill(params string[] tags)
        {
            foreach (var job in s_jobs)
            {
                if (job.m_tag != null && Array.IndexOf(tags, job.m_tag) >= 0) job.Kill();
            }
        }

        public static void KillAll()
        {
            foreach (var job in s_jobs) job.Kill();
            s_jobs.Clear();
        }

        private static IJob Add(Action method, float delay, float repeatRate, int repetitions, string tag)
        {
            var job = new Job { m_action = method, m_timeLeft = delay, m_repeatRate = repeatRate, m_runsLeft = repetitions, m_tag = tag };
            s_jobs.Add(job);
            return job;
        }

        private static void Update()
        {
            float dt = Time.deltaTime;
            // Jobs added by a running action wait for the next frame.
            foreach (var job in s_jobs.ToArray())
            {
                if (job.m_done) continue;
                job.m_timeLeft -= dt;
                while (!job.m_done && job.m_timeLeft <= 0f)
                {
                    if (job.m_runsLeft > 0 && --job.m_runsLeft == 0) job.m_done = true;
                    job.m_action();
                    if (job.m_repeatRate <= 0f) break; // at most one run per frame then
                    job.m_timeLeft += job.m_repeatRate;
                }
                if (job.m_repeatRate <= 0f && job.m_timeLeft <= 0f && job.m_runsLeft != 0) job.m_timeLeft = 0f;
            }
            s_jobs.RemoveAll(job => job.m_done);
        }
    }
}
