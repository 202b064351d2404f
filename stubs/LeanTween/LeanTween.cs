// Stand-in for the LeanTween tweening plug-in (not that library): only the delayed call this game
// makes. Calls wait in scaled time on the engine stand-in's frame tick, never running inside
// delayedCall itself.
using System;
using UnityEngine;

/// <summary>Handle of a started call (the game does not use it).</summary>
public class LTDescr
{
}

public class LeanTween
{
    /// <summary>Calls callback once, delayTime seconds from now.</summary>
    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        DelayedCalls.Add(delayTime, callback);
        return new LTDescr();
    }
}
