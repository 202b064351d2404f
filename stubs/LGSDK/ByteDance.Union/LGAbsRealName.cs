// Stand-in for the LGSDK publisher SDK's real-name and anti-addiction callbacks (not that SDK):
// the game sets these; the stand-in never raises the anti-addiction callback by itself and never
// reports a successful real-name verification.
using System;

namespace ByteDance.Union
{
    public class LGAntiAddictionResult
    {
        public bool AutoPopup;
        public int CanPlayTime;
    }

    public static class LGAbsRealName
    {
        public static Action<LGAntiAddictionResult> GlobalAntiAddictionCallback;
        public static Action<int, string> GlobalRealNameFailCallback;
        public static Action<bool> GlobalRealNameSuccessCallback;

        static LGAbsRealName()
        {
            UnityEngine.EngineHost.ResetDone += () =>
            {
                GlobalAntiAddictionCallback = null;
                GlobalRealNameFailCallback = null;
                GlobalRealNameSuccessCallback = null;
            };
        }
    }
}
