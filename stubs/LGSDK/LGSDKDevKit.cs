// Stand-in for the LGSDK publisher SDK's global DevKit entry (not that SDK): APM tags are kept in
// memory; DevKitBaseService is the stand-in service of LGSDKDevKit/DevKitServices.cs.
using System.Collections.Generic;
using ByteDance.Union.LGSDKDevKit;

public static class LGSDKDevKit
{
    private static readonly Dictionary<string, string> s_apmTags = new Dictionary<string, string>();

    public static LGDevKitBaseService DevKitBaseService { get; } = new LGDevKitBaseService();

    static LGSDKDevKit()
    {
        UnityEngine.EngineHost.ResetDone += () =>
        {
            s_apmTags.Clear();
            DevKitBaseService.Clear();
        };
    }

    public static void AddApmTags(string key, string value)
    {
        s_apmTags[key] = value;
    }
}
