// Stand-in for the LGSDK publisher SDK's account service (not that SDK): no account can sign in.
// Every login, switch or bind answers GlobalLoginFailCallback on a later frame; the player stays a
// visitor.
using System;

namespace ByteDance.Union
{
    public class LGUser
    {
        public string OpenID;
    }
}

namespace ByteDance.Union.LGSDKAccount
{
    public enum LGLoginInvokeMode
    {
        NormalLogin,
        SwitchAccount,
        VisitorBindAccount
    }

    public static class LGAbsAccount
    {
        public static Action<LGUser, LGLoginInvokeMode> GlobalLoginSuccessCallback;
        public static Action<int, string, LGLoginInvokeMode> GlobalLoginFailCallback;

        static LGAbsAccount()
        {
            UnityEngine.EngineHost.ResetDone += () =>
            {
                GlobalLoginSuccessCallback = null;
                GlobalLoginFailCallback = null;
            };
        }
    }

    public static class AccountService
    {
        public static void Init()
        {
            LGStandIn.Log("account service ready");
        }

        public static void NormalLogin() { Refuse(LGLoginInvokeMode.NormalLogin); }

        public static void SwitchAccount() { Refuse(LGLoginInvokeMode.SwitchAccount); }

        public static void VisitorBindAccount() { Refuse(LGLoginInvokeMode.VisitorBindAccount); }

        public static bool IsVisitor() { return true; }

        private static void Refuse(LGLoginInvokeMode mode)
        {
            UnitThreadUtil.QueueOnMainThread(() =>
            {
                LGStandIn.Log("login failed: " + mode);
                LGAbsAccount.GlobalLoginFailCallback?.Invoke(LGStandIn.Unavailable, "login unavailable", mode);
            }, 0f);
        }
    }
}
