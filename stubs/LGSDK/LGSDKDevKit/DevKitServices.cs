// Stand-in for the LGSDK publisher SDK's DevKit services (not that SDK): real-name check, feedback,
// redemption codes, sensitive words and deep links. No service is reached: the real-name check
// answers "not verified", the real-name form, feedback and redemption answer failure, the word check
// answers UNKNOW, all on a later frame; deep links never arrive.
using System;

namespace ByteDance.Union.LGSDKDevKit
{
    public static class RealNameService
    {
        /// <summary>Answers onOk(isRealNameVerified: false, isAdult: false) on a later frame.</summary>
        public static void CheckDeviceRealName(Action<bool, bool> onOk, Action<int, string> onFail)
        {
            UnitThreadUtil.QueueOnMainThread(() =>
            {
                LGStandIn.Log("device real-name check: not verified");
                onOk(false, false);
            }, 0f);
        }

        public static void RealNameAuth()
        {
            UnitThreadUtil.QueueOnMainThread(() =>
            {
                LGStandIn.Log("real-name verification unavailable");
                LGAbsRealName.GlobalRealNameFailCallback?.Invoke(LGStandIn.Unavailable, "real-name verification unavailable");
            }, 0f);
        }
    }

    public static class LGAbsFeedback
    {
        public static Action OnOpenSuccess;
        public static Action<int, string> OnOpenFail;
        public static Action<bool> OnClose;

        static LGAbsFeedback()
        {
            UnityEngine.EngineHost.ResetDone += () =>
            {
                OnOpenSuccess = null;
                OnOpenFail = null;
                OnClose = null;
            };
        }
    }

    public static class FeedbackService
    {
        public static void OpenUserFeedback()
        {
            UnitThreadUtil.QueueOnMainThread(() => LGAbsFeedback.OnOpenFail?.Invoke(LGStandIn.Unavailable, "feedback unavailable"), 0f);
        }
    }

    public static class LGAbsRedemtion
    {
        public static Action<string> OnInquireSuccess;
        public static Action<int, string> OnInquireFail;
        public static Action<string> OnConfirmRedeemSuccess;
        public static Action<int, string> OnConfirmRedeemFail;

        static LGAbsRedemtion()
        {
            UnityEngine.EngineHost.ResetDone += () =>
            {
                OnInquireSuccess = null;
                OnInquireFail = null;
                OnConfirmRedeemSuccess = null;
                OnConfirmRedeemFail = null;
            };
        }
    }

    public static class RedemptionService
    {
        public static void InquireRedeemCode(string redeemCode)
        {
            UnitThreadUtil.QueueOnMainThread(() => LGAbsRedemtion.OnInquireFail?.Invoke(LGStandIn.Unavailable, "redemption unavailable"), 0f);
        }

        public static void ConfirmRedeemCode(string redeemCode)
        {
            UnitThreadUtil.QueueOnMainThread(() => LGAbsRedemtion.OnConfirmRedeemFail?.Invoke(LGStandIn.Unavailable, "redemption unavailable"), 0f);
        }
    }

    public class LGDevKitBaseService
    {
        private Action<string> m_deepLinkCallback;

        /// <summary>Kept; no deep link ever arrives.</summary>
        public void Android_RegisterDeepLinkInnerCallBack(Action<string> callback)
        {
            m_deepLinkCallback = callback;
        }

        /// <summary>Answers UNKNOW on a later frame: there is no service to check the words.</summary>
        public void VerifySensitiveWords(string words, Action<SensitiveWordsEnum> verifyResult)
        {
            UnitThreadUtil.QueueOnMainThread(() => verifyResult(SensitiveWordsEnum.UNKNOW), 0f);
        }

        internal void Clear() { m_deepLinkCallback = null; }
    }
}
