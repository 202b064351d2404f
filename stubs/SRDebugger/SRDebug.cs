// Stand-in for the SRDebugger in-game console plug-in (not that library): there is no console;
// Init only records that it was asked for.
using UnityEngine;

public static class SRDebug
{
    /// <summary>Host side: whether Init has been called since the engine last reset.</summary>
    public static bool IsInitialized { get; private set; }

    static SRDebug()
    {
        EngineHost.ResetDone += () => IsInitialized = false;
    }

    public static void Init()
    {
        IsInitialized = true;
        Debug.Log("SRDebug.Init: debug console requested (the stand-in has none)");
    }
}
