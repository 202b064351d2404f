// Stand-in for the Unity engine (not the engine): one queue of delayed calls for the plug-in and SDK
// stand-ins of this assembly. A call waits in scaled time on the frame tick and never runs inside the
// call that queues it; a reset drops what is waiting.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class DelayedCalls
    {
        private sealed class Call
        {
            internal Action m_action;
            internal float m_timeLeft;
        }

        private static readonly List<Call> s_calls = new List<Call>();

        static DelayedCalls()
        {
            EngineHost.Tick += Update;
            EngineHost.ResetDone += s_calls.Clear;
        }

        internal static void Add(float delaySeconds, Action action)
        {
            s_calls.Add(new Call { m_action = action, m_timeLeft = delaySeconds });
        }

        private static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var call in s_calls.ToArray())
            {
                call.m_timeLeft -= dt;
                if (call.m_timeLeft <= 0f)
                {
                    s_calls.Remove(call);
                    call.m_action();
                }
            }
        }
    }
}
