// Stand-in for the LGSDK publisher SDK's ad service (not that SDK): ads are created and requested
// as the game does it, and every load answers "no ad" (OnLoadError) on a later frame. No ad ever
// loads, so none can be shown and nothing is ever rewarded.
using System;

namespace ByteDance.Union
{
    public static class LGSDKAd
    {
        public static LGMediationAdService MediationAdService { get; } = new LGMediationAdService();
    }

    public class LGMediationAdService
    {
        public LGAbsRewardVideoAd CreateRewardVideoAd() { return new LGAbsRewardVideoAd(); }

        public LGAbsFullScreenVideoAd CreateFullScreenVideoAd() { return new LGAbsFullScreenVideoAd(); }

        public void BlockPersonalizedAds(bool block)
        {
            LGStandIn.Log("personalised ads blocked: " + block);
        }
    }

    public class LGBaseAd
    {
        private bool m_disposed;

        public void Dispose() { m_disposed = true; }

        /// <summary>Calls onLoadError(code, "no ad") on a later frame, unless the ad is disposed by then.</summary>
        internal void AnswerNoAd(Func<Action<int, string>> onLoadError)
        {
            UnitThreadUtil.QueueOnMainThread(() =>
            {
                if (m_disposed) return;
                LGStandIn.Log("ad load: no ad");
                onLoadError()?.Invoke(LGStandIn.Unavailable, "no ad");
            }, 0f);
        }

        /// <summary>Nothing was loaded, so a show answers a video error on a later frame.</summary>
        internal void AnswerNothingToShow(Func<Action> onVideoError)
        {
            UnitThreadUtil.QueueOnMainThread(() =>
            {
                if (!m_disposed) onVideoError()?.Invoke();
            }, 0f);
        }
    }

    public class LGAbsRewardVideoAd : LGBaseAd
    {
        public Action<int, string> OnLoadError;
        public Action OnRewardAdLoaded;
        public Action OnRewardAdCached;
        public Action OnAdShow_Interaction;
        public Action OnAdClose_Interaction;
        public Action OnVideoError_Interaction;
        public Action<bool, float, string> OnRewardAdVerify_Interaction;
        public Action OnAdClick_Interaction;
        public Action Android_OnSkippedVideo_Interaction;
        public Action Android_OnVideoComplete_Interaction;

        public void LoadRewardAd(LGRewardVideoAdRequestParams adRequest)
        {
            AnswerNoAd(() => OnLoadError);
        }

        public void ShowRewardAd()
        {
            AnswerNothingToShow(() => OnVideoError_Interaction);
        }
    }

    public class LGAbsFullScreenVideoAd : LGBaseAd
    {
        public Action<int, string> OnLoadError;
        public Action OnFullScreenVideoAdLoaded;
        public Action OnFullScreenVideoAdCached;
        public Action OnAdShow_Interaction;
        public Action OnVideoAdClick_Interaction;
        public Action OnAdClose_Interaction;
        public Action OnVideoError_Interaction;
        public Action OnSkippedVideo_Interaction;
        public Action OnVideoComplete_Interaction;

        public void LoadFullScreenAd(LGFullScreenVideoAdRequestParams adRequest)
        {
            AnswerNoAd(() => OnLoadError);
        }

        public void ShowFullScreenAd()
        {
            AnswerNothingToShow(() => OnVideoError_Interaction);
        }
    }

    public class LGRewardVideoAdRequestParams
    {
        public string android_AdId;
        public string ios_AdId;
        public int videoPlayOrientation;
        public bool isExpressAd;
        public string userID;
    }

    public class LGFullScreenVideoAdRequestParams
    {
        public string android_AdId;
        public string ios_AdId;
        public int videoPlayOrientation;
        public bool isExpressAd;
    }
}
