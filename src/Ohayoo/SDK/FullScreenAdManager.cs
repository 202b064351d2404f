/*
 * Full-screen video ad slot built on AdsBase. PreLoad creates a mediation full-screen ad, binds
 * its load callbacks and requests it with the platform slot IDs and an orientation taken from the
 * current screen. Interaction callbacks are bound after a successful load, and close, skip and
 * completion all lead to OnClose. ShowMediationAd sets isShown, which OnPreClose turns into a
 * reward verification, so the caller's callback reports a reward for a shown ad.
 */
using ByteDance.Union;
using System;
using UnityEngine;

namespace Ohayoo.SDK
{
    public sealed class FullScreenAdManager : AdsBase
    {
        /// <summary>
        /// Set only after the show call is issued, and cleared in OnPreClose during the first
        /// OnClose of that show.
        /// </summary>
        bool isShown;

        public FullScreenAdManager(string moduleName) : base(moduleName)
        {
            adsType = AdsType.FullScreenAd;
        }

        #region Event
        public static event Action Mediation_FullScreenVideoAd_OnRequest;
        #endregion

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
            Debug.LogErrorFormat("interstitialAdDto PreLoad  ");
            // Retries and the post-close preload both stop here while a loaded ad is still unused.
            if (IsAvailable())
            {
                Log("已经预加载完成，无需加载");
                return;
            }
            base.PreLoad();

            // A load still pending is released before its object is replaced.
            Dispose();
            absMediation = LGSDKAd.MediationAdService.CreateFullScreenVideoAd();
            (absMediation as LGAbsFullScreenVideoAd).OnLoadError = OnLoadFail;
            (absMediation as LGAbsFullScreenVideoAd).OnFullScreenVideoAdLoaded = OnLoadSuc;
            (absMediation as LGAbsFullScreenVideoAd).OnFullScreenVideoAdCached = OnLoadCached;
            var data = new LGFullScreenVideoAdRequestParams();
            data.android_AdId = OhayooSdkUtils.Instance.FullScreenGroupId_Android;
            data.ios_AdId = OhayooSdkUtils.Instance.FullScreenGroupId_IOS;
            // Only the two portrait orientations pick 1. Any other value, for example
            // LandscapeLeft or AutoRotation, falls to 2.
            if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            { // 全屏视频广告素材是竖版
                data.videoPlayOrientation = 1;
            }
            else
            { // 全屏视频广告素材是横版
                data.videoPlayOrientation = 2;
            }
            data.isExpressAd = true;

            (absMediation as LGAbsFullScreenVideoAd).LoadFullScreenAd(data);
        }

        /// <summary>
        /// Runs inside OnClose before the callback, so every close of a shown full-screen ad reports
        /// isRewarded = true; the immediate close when no ad was ready keeps (false, false).
        /// </summary>
        protected override void OnPreClose()
        {
            if (isShown)
                OnRewardVerify();
            isShown = false;
        }

        /// <summary>
        /// The as-cast gives null for a missing or non-LGBaseAd object, so ?. skips Dispose. The
        /// reference is dropped either way.
        /// </summary>
        protected override void Dispose()
        {
            (absMediation as LGBaseAd)?.Dispose();
            absMediation = null;
        }

        #region Mediation Callback
        private void OnFullVideoAdShow()
        {
            OnShow();
        }

        private void OnFullVideoAdClick()
        {            
            OnClick();
        }

        private void OnFullVideoAdClosed()
        {
            OnClose();
        }

        private void OnVideoError()
        {
            OnShowFailed();
        }

        /// <summary>
        /// Completion, skip and the explicit close all route to OnClose. If more than one fires for
        /// a show, the later runs find the callback already null but still raise E_Close and call
        /// PreLoad.
        /// </summary>
        private void OnVideoComplete()
        {
            OnClose();
        }

        private void OnSkippedVideo()
        {
            OnClose();
        }

        protected override void OnLoadFail(int code, string msg)
        {
            base.OnLoadFail(code, msg);
        }

        protected override void OnLoadSuc()
        {
            base.OnLoadSuc();
            // Interaction callbacks are attached only on this path. OnLoadCached marks the slot
            // ready and reports, but attaches nothing.
            RegisterFullScreenVideoAdInteractionListener();
        }
        protected override void OnLoadCached()
        {
            base.OnLoadCached();
            OhayooReporterUtil.Report_FullScreenVideoAd_OnLoadedSuc();
        }
        #endregion

        private void RegisterFullScreenVideoAdInteractionListener()
        {
            // Reached if the ad object was already released before this load callback arrived. No
            // interaction callback is attached then.
            if (absMediation == null)
            {
                Debug.Log("RegisterFullScreenVideoAdInteractionListener Error : _lgAbsFullScreenVideoAd is null");
                return;
            }
            (absMediation as LGAbsFullScreenVideoAd).OnAdShow_Interaction = OnFullVideoAdShow;
            (absMediation as LGAbsFullScreenVideoAd).OnVideoAdClick_Interaction = OnFullVideoAdClick;
            (absMediation as LGAbsFullScreenVideoAd).OnAdClose_Interaction = OnFullVideoAdClosed;
            (absMediation as LGAbsFullScreenVideoAd).OnVideoError_Interaction = OnVideoError;
            (absMediation as LGAbsFullScreenVideoAd).OnSkippedVideo_Interaction = OnSkippedVideo;
            (absMediation as LGAbsFullScreenVideoAd).OnVideoComplete_Interaction = OnVideoComplete;
        }

        protected override bool ShowMediationAd()
        {
            if (absMediation != null)
            {
                (absMediation as LGAbsFullScreenVideoAd).ShowFullScreenAd();
                // Marked only when an ad object exists, so the immediate close in ShowAd leaves
                // isShown false and grants no reward.
                isShown = true;
                return true;
            }
            return false;
        }
    }
}
