// Stand-in for the main-thread dispatchers that ship with the LGSDK publisher SDK (not that SDK):
// queued actions run on the engine stand-in's frame tick, after their delay in scaled time, never
// inside the call that queues them. The SDK stand-in gives its own later-frame answers through here.
using System;
using UnityEngine;

namespace ByteDance.Union
{
    public static class UnitThreadUtil
    {
        /// <summary>Runs action on a later frame, once delaySeconds have passed.</summary>
        public static void QueueOnMainThread(Action action, float delaySeconds)
        {
            DelayedCalls.Add(delaySeconds, action);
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
