// Stand-in for the main-thread dispatchers that ship with the LGSDK publisher SDK (not that SDK):
// queued actions run on the engine stand-in's frame tick, after their delay in scaled time, never
// inside the call that queues them. The SDK stand-in gives its own later-frame answers through here.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ByteDance.Union
{
    public static class UnitThreadUtil
    {
        private sealed class Queued
        {
            internal Action m_action;
            internal float m_timeLeft;
        }

        private static readonly List<Queued> s_queue = new List<Queued>();

        static UnitThreadUtil()
        {
            EngineHost.Tick += Update;
            EngineHost.ResetDone += s_queue.Clear;
        }

        /// <summary>Runs action on a later frame, once delaySeconds have passed.</summary>
        public static void QueueOnMainThread(Action action, float delaySeconds)
        {
            s_queue.Add(new Queued { m_action = action, m_timeLeft = delaySeconds });
        }

        private static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var q in s_queue.ToArray())
            {
                q.m_timeLeft -= dt;
                if (q.m_timeLeft <= 0f)
                {
                    s_queue.Remove(q);
                    q.m_action();
                }
            }
        }
    }

    public static class UnityDispatcher
    {
        /// <summary>Runs action on the next frame.</summary>
        public static void PostTask(Action action)
        {
            UnitThreadUtil.QueueOnMainThread(action, 0f);
        }
    }
}
