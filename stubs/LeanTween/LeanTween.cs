// Stand-in for the LeanTween tweening plug-in (not that library): only the delayed call this game
// makes. Calls wait in scaled time on the engine stand-in's frame tick, never running inside
// delayedCall itself.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Handle of a started call (the game does not use it).</summary>
public class LTDescr
{
    internal Action m_callback;
    internal float m_timeLeft;
}

public class LeanTween
{
    private static readonly List<LTDescr> s_calls = new List<LTDescr>();

    static LeanTween()
    {
        EngineHost.Tick += Update;
        EngineHost.ResetDone += s_calls.Clear;
    }

    /// <summary>Calls callback once, delayTime seconds from now.</summary>
    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        var call = new LTDescr { m_callback = callback, m_timeLeft = delayTime };
        s_calls.Add(call);
        return call;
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
                call.m_callback();
            }
        }
    }
}
