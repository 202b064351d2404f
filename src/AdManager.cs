/*
 * Shows rewarded-video and full-screen ads through OhayooSdkUtils, pausing game time and audio
 * while an ad plays and restoring both in the SDK's close callback. Each Show method first stores
 * its position strings in static properties that ReportManager reads, then holds the caller's
 * callback in a static field until the ad closes. The On* methods that have a body only forward to
 * ReportManager, so their reports carry the position from the most recent Show call. When no ad is
 * ready, nothing is shown, the callback is not run and a preload is requested.
 */
using BIGeneration;
using System;
using UnityEngine;
using ZalvaNor.Game;

public class AdManager
{
    /// <summary>
    /// There is one pending callback per ad kind. A second ShowRewardAd before the first video
    /// closes replaces it, so the first video's reward runs the newer callback.
    /// </summary>
    private static Action rewardAction;
    private static Action fullScreenAction;

    /// <summary>
    /// ReportManager reads this when building reward reports, so it must be set before any report
    /// for this ad is sent.
    /// </summary>
    public static string CurrentRewardAdPosition { get; set; }
    public static string CurrentRewardAdPositionType { get; set; }

    public static string CurrentFullscreenAdPosition { get; set; }
    public static string CurrentFullscreenAdPositionType { get; set; }

    public static void ShowRewardAd(string ad_postion_type, string ad_postion, Action callback)
    {
        CurrentRewardAdPositionType = ad_postion_type;
        CurrentRewardAdPosition = ad_postion;
        rewardAction = callback;

        // This is reported before the availability check, so a click is logged even when no video
        // is ready.
        BIHelper.instance.RewardADButtonClick(ad_postion, ad_postion_type);
        if (OhayooSdkUtils.IsRewardVideoAvailable())
        {
            // Scaled game time is frozen during the video; the close callback sets it to 1, not to
            // any earlier value.
            Time.timeScale = 0;
            BIHelper.instance.RewardADShow(ad_postion, ad_postion_type, ad_postion_type + "_" + ad_postion, "0");
            AudioModule audioModule = ZalvaNor.Game.Game.Instance.GetModule<AudioModule>();
            if (audioModule != null)
            {
                audioModule.PauseAudio();
            }
            // The lambda captures audioModule and this call's position strings, but it reads the
            // shared rewardAction only at close time.
            OhayooSdkUtils.ShowRewardVideo((isReward, isJumpLink) =>
            {
                Debug.LogFormat("ShowRewardVideo isReward = {0}, isJumpLink = {1}", isReward, isJumpLink);
                Time.timeScale = 1;
                if (audioModule != null)
                {
                    audioModule.ResumeAudio();
                }

                if (isReward)
                {
                    // If isReward is true but no callback is stored, no show-end event is reported
                    // at all.
                    if (rewardAction != null)
                    {
                        rewardAction();
                        // The callback is cleared after it runs, so a further reward close without
                        // a new ShowRewardAd runs nothing.
                        rewardAction = null;
                        BIHelper.instance.RewardADShowEnd(ad_postion, ad_postion_type, true);
                    }
                }
                else
                {
                    BIHelper.instance.RewardADShowEnd(ad_postion, ad_postion_type, false);
                }
            }, null);

        }
        else
        {
            // With no video ready, the callback stays stored but is not run, and a preload is
            // requested for a later attempt.
            Debug.LogFormat("ShowRewardVideo 激励视频广告没准备好！");
            OhayooSdkUtils.PreloadRewardAD();
        }
    }

    public static void ShowFullScreenAd(string fullscreenType, string fullscreenPosition, Action callback)
    {
        CurrentFullscreenAdPositionType = fullscreenType;
        CurrentFullscreenAdPosition = fullscreenPosition;
        fullScreenAction = callback;

        // This reads the fullscreen position properties assigned just above, so those assignments
        // must come first.
        ReportManager.ReportFullscreenAdButtonClick();
        if (OhayooSdkUtils.IsShowFullScreenAdAvailable())
        {
            Time.timeScale = 0;
            AudioModule audioModule = ZalvaNor.Game.Game.Instance.GetModule<AudioModule>();
            if (audioModule != null)
            {
                audioModule.PauseAudio();
            }

            // Unlike the reward path, this callback runs on every close, with no reward flag to
            // check.
            OhayooSdkUtils.ShowFullScreenAd((isJumpLink) =>
            {
                Debug.LogErrorFormat("ShowFullScreenAd, isJumpLink = {0}", isJumpLink);
                Time.timeScale = 1;
                if (audioModule != null)
                {
                    audioModule.ResumeAudio();
                }

                if (fullScreenAction != null)
                {
                    fullScreenAction();
                    fullScreenAction = null;
                }
            }, null);
        }
        else
        {
            Debug.LogErrorFormat("ShowFullScreenAd 没准备好！");
            OhayooSdkUtils.PreloadFullScreenAD();
        }
    }

    public static void OnRewardAdLoadRequest()
    {
        ReportManager.ReportRewardAdGameRequest();
    }

    public static void OnRewardAdLoadSuccess()
    {
        ReportManager.ReportRewardAdLoadSuccess();
    }

    public static void OnRewardAdLoadFailed(int code, string msg)
    {
        ReportManager.ReportRewardAdLoadFailed(code, msg);
    }

    public static void OnRewardAdShow()
    {
        ReportManager.ReportRewardAdShow();
    }

    public static void OnRewardAdVerify()
    {
    }

    public static void OnRewardAdShowComplete()
    {
    }

    public static void OnRewardAdPlayError()
    {
        ReportManager.ReportRewardAdShowStatue("失败");
    }

    public static void OnRewardAdSkip()
    {
        ReportManager.ReportRewardAdShowStatue("跳过");
    }

    public static void OnRewardAdClick()
    {
        ReportManager.ReportRewardAdClick();
    }

    public static void OnRewardAdClose()
    {
        ReportManager.ReportRewardAdShowStatue("成功");
    }

    //插屏广告
    public static void OnFullscreenAdLoadRequest()
    {
        ReportManager.ReportFullscreenAdGameRequest();
    }

    public static void OnFullScreenAdLoadSuccess()
    {
        ReportManager.ReportFullScreenAdLoadSuccess();
    }

    public static void OnFullScreenAdLoadFailed(int code, string msg)
    {
        ReportManager.ReportFullScreenAdLoadFailed(code, msg);
    }

    public static void OnFullScreenAdShow()
    {
        ReportManager.ReportFullScreenAdShow();
    }

    public static void OnFullScreenAdShowComplete()
    {
    }

    public static void OnFullScreenAdPlayError()
    {
        ReportManager.ReportFullScreenAdShowStatue("失败");
    }

    public static void OnFullScreenAdSkip()
    {
        ReportManager.ReportFullScreenAdShowStatue("跳过");
    }

    public static void OnFullScreenAdClick()
    {
        ReportManager.ReportFullscreenAdClick();
    }

    public static void OnFullScreenAdClose()
    {
        ReportManager.ReportFullScreenAdShowStatue("成功");
    }

    public static void OnFullScreenAdVerify()
    {
    }
}
