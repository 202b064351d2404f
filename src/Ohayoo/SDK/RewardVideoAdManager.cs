/*
 * Rewarded video ad slot built on AdsBase. PreLoad creates a mediation reward ad, binds its load
 * callbacks, requests it with the platform slot IDs, orientation and a user ID, and reports the
 * request. Interaction callbacks are bound after a successful load. A reward counts only when the
 * verify callback passes true, and only the close callback ends the show through OnClose. Load
 * results are reported through OhayooReporterUtil in addition to the base handling.
 */
using ByteDance.Union;
using UnityEngine;

namespace Ohayoo.SDK
{
    public sealed class RewardVideoAdManager : AdsBase
    {
        public RewardVideoAdManager(string moduleName) : base(moduleName)
        {
            adsType = AdsType.RewardVideo;
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
        }

        protected override void UnRegisterEvents()
        {
            base.UnRegisterEvents();
        }

        protected override void PreLoad()
        {
            // Returning here also skips the request report at the end, so nothing is sent while a
            // loaded ad is unused.
            if (IsAvailable())
            {
                Log("已经预加载完成，无需加载");
                return;
            }
            base.PreLoad();

            // A load still pending is released before its object is replaced.
            Dispose();
            absMediation = LGSDKAd.MediationAdService.CreateRewardVideoAd();
            (absMediation as LGAbsRewardVideoAd).OnLoadError = OnLoadFail;
            (absMediation as LGAbsRewardVideoAd).OnRewardAdLoaded = OnLoadSuc;
            (absMediation as LGAbsRewardVideoAd).OnRewardAdCached = OnLoadCached;
            var data = new LGRewardVideoAdRequestParams();
            data.android_AdId = OhayooSdkUtils.Instance.RewardGroupId_Android;
            data.ios_AdId = OhayooSdkUtils.Instance.RewardGroupId_IOS;
            // Same rule as the full-screen slot: portrait and upside-down portrait pick 1, and any
            // other orientation picks 2.
            if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            { // 全屏视频广告素材是竖版
                data.videoPlayOrientation = 1;
            }
            else
            { // 全屏视频广告素材是横版
                data.videoPlayOrientation = 2;
            }
            data.isExpressAd = true;  // 激励视频建议使用Rewarded Video Express
            data.userID = "user123";  // 服务器验证参数，非必填

            (absMediation as LGAbsRewardVideoAd).LoadRewardAd(data);

            // Sent right after the load call, before its outcome is known. OnLoadSuc and
            // OnLoadFail report the outcome later.
            OhayooReporterUtil.Report_RewardAd_OnAdRequest();
        }

        /// <summary>
        /// Left empty so isRewarded comes only from the verify callback, unlike the full-screen
        /// slot, which rewards every shown ad.
        /// </summary>
        protected override void OnPreClose()
        {
        }

        protected override void Dispose()
        {
            (absMediation as LGBaseAd)?.Dispose();
            absMediation = null;
        } 

        #region Mediation Callback
        /// <summary>
        /// Only the verify flag matters. rewardAmount and rewardName are not passed on.
        /// </summary>
        private void OnVideoRewardVerify(bool rewardVerify, float rewardAmount, string rewardName)
        {
            if (rewardVerify)
            {
                OnRewardVerify();
            }
        }

        private void OnRewardedAdShow()
        {
            OnShow();
        }

        private void OnRewardClick()
        {
            OnClick();
        }

        private void OnRewardedAdClosed()
        {
            OnClose();
        }

        private void OnVideoError() { OnShowFailed(); }

        /// <summary>
        /// These do nothing, so completion or skip alone does not close; the show ends through
        /// OnRewardedAdClosed.
        /// </summary>
        private void Android_OnVideoComplete() { }
        private void Android_OnSkippedVideo() { }

        protected override void OnLoadFail(int code, string msg)
        {
            // The base runs first, releasing the ad, raising E_LoadFail and scheduling any retry;
            // then the failure is reported.
            base.OnLoadFail(code, msg);
            OhayooReporterUtil.Report_RewardAd_OnAdLoadFailed(code, msg);
        }

        protected override void OnLoadSuc()
        {
            base.OnLoadSuc();
            // Interaction callbacks are bound before the success report. The cached path reports
            // the same event without binding them.
            RegisterRewardVideoAdInteractionListener();
            OhayooReporterUtil.Report_RewardAd_OnAdLoadedSuc();
        }

        protected override void OnLoadCached()
        {
            base.OnLoadCached();
            OhayooReporterUtil.Report_RewardAd_OnAdLoadedSuc();
        }

        #endregion

        private void RegisterRewardVideoAdInteractionListener()
        {
            if (absMediation == null)
            {
                // Reached if the ad object was released before this load callback ran. No
                // interaction callback is attached then.
                Debug.Log("RegisterRewardVideoAdInteractionListener Error : _lgAbsRewardVideoAd is null");
                return;
            }
            (absMediation as LGAbsRewardVideoAd).OnAdShow_Interaction = OnRewardedAdShow;
            (absMediation as LGAbsRewardVideoAd).OnAdClose_Interaction = OnRewardedAdClosed;
            (absMediation as LGAbsRewardVideoAd).OnVideoError_Interaction = OnVideoError;
            (absMediation as LGAbsRewardVideoAd).OnRewardAdVerify_Interaction = OnVideoRewardVerify;
            (absMediation as LGAbsRewardVideoAd).OnAdClick_Interaction = OnRewardClick;
            (absMediation as LGAbsRewardVideoAd).Android_OnSkippedVideo_Interaction = Android_OnSkippedVideo;
            (absMediation as LGAbsRewardVideoAd).Android_OnVideoComplete_Interaction = Android_OnVideoComplete;

        }

        protected override bool ShowMediationAd()
        {
            if (absMediation != null)
            {
                (absMediation as LGAbsRewardVideoAd).ShowRewardAd();
                // No per-show flag is kept here, because the reward depends only on
                // OnVideoRewardVerify.
                return true;
            }
            return false;
        }
    }
}
