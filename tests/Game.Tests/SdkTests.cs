/*
 * Runs the game's ad, account, real-name, age-notice and analytics paths end to end. Each test
 * builds a fresh engine and save through ShopFixture, opens the shop and advances frames with
 * ShopFixture.Run. It then drives panels or SDK helpers and checks gold, time scale, the audio
 * log, open windows and the JSON events recorded in AppLogService.ReportedEvents. The constructor
 * and Dispose reset the static state that tests share. LastEvent and AdLabels read only the newest
 * event of a name, so the assertions depend on the order in which reports are made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ByteDance.Union;
using ClockStone;
using HedgehogTeam.EasyTouch;
using Newtonsoft.Json.Linq;
using Ohayoo.SDK;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using Xunit;
using ZalvaNor.Game;
using ZBS;
using static Game.Tests.ShopSteps;

namespace Game.Tests
{
    /// <summary>
    /// Ads, account, real-name, anti-addiction and the age notice, reporting: through the
    /// boot's SDK start, Game with its modules and panels through OhayooUGUI, against the SDK stand-in
    /// (no ad, not verified, no sign-in; reported events kept in AppLogService.ReportedEvents).
    /// </summary>
    public class SdkTests : IDisposable
    {
        public SdkTests()
        {
            // xUnit builds a new instance for every test, so this resets the shared static engine
            // before each one.
            EngineHost.Reset();
        }

        public void Dispose()
        {
            // NoAdsTest is static; a test that turns it on would otherwise leave it on for the
            // tests that run after it.
            OhayooSdkUtils.NoAdsTest = false;
        }

        static void NewSave(int gold, params int[] boughtItems)
        {
            // The engine must exist before SaveGame writes the PlayerPrefs that the shop reads
            // when it opens.
            ShopFixture.NewEngine();
            ShopFixture.SaveGame(gold, boughtItems);
        }

        static JObject LastEvent(string name)
        {
            // Last with a predicate throws when no event of that name was reported, so a missing
            // report fails the test here.
            return JObject.Parse(LGSDKCore.AppLogService.ReportedEvents.Last(e => e.Key == name).Value);
        }

        static (string position, string type) AdLabels(string eventName)
        {
            JObject e = LastEvent(eventName);
            // A missing key casts to null rather than throwing, so an absent label shows up as a
            // failed equality.
            return ((string)e["ad_position"], (string)e["ad_position_type"]);
        }

        /// <summary>A saved ledger that has been counting for an hour (5 gold a minute: 300 to collect).</summary>
        static HangUpPanel OpenLedgerPanel()
        {
            NewSave(0, 101);
            PPE.SetBool("HangUpModule_Open", true, false);
            // Dating the last collection one hour back makes the ledger hold 300 gold at 5 gold a
            // minute.
            PPE.SetDateTime("HangUpModule_LastTime", GameTimeUtil.GetCurrentDateTime().AddHours(-1));
            ShopFixture.OpenShop(ShopFixture.SystemContent, ads: true);
            // The frames let the opened shop and its modules start before the panel is requested.
            ShopFixture.Run(10);
            UIWindow window = OhayooUGUI.GetOrOpenPanelUIWindow("HangUpPanel");
            ShopFixture.Run(1);
            return (HangUpPanel)window.viewBehaviour;
        }

        // ---- ads ----------------------------------------------------------------------------------------

        // The game's own test switch (OhayooSdkUtils.NoAdsTest) counts an ad as watched: the game and its
        // sound pause for it, come back, and the reward runs once.
        [Fact]
        public void WithTheGamesAdTestSwitchTheRewardRunsAndTheGameResumes()
        {
            HangUpPanel ledger = OpenLedgerPanel();
            OhayooSdkUtils.NoAdsTest = true;

            ledger.OnClickGetDoubleReward();

            // The ledger's 300 gold is doubled and the save started with 0 gold, so the total is
            // 600.
            Assert.Equal(600, Gold);
            Assert.Null(Window("HangUpPanel"));
            Assert.Equal(1f, Time.timeScale);
            // Only entries ending in "All" are compared, so other sounds in the log don't matter,
            // but the pause must come before the unpause.
            Assert.Equal(new[] { "PauseAll", "UnpauseAll" }, AudioController.Log.Where(e => e.EndsWith("All")));
            Assert.True(AudioController.IsPlaying("BGM_Shop"));
            Assert.Equal("成功", (string)LastEvent("ohayoo_game_show_end")["result"]);
            Assert.Equal(("双倍领取账本", "钱"), AdLabels("ohayoo_game_show"));
            Assert.Equal(2, PPE.GetInt("BIHelper_watchVideoCount", 1));
            ShopFixture.Run(2);
            // Two frames after the reward, the ledger's pending count is back to zero.
            Assert.Equal(0, Module<HangUpModule>().GetHangUpCount());
        }

        // Nothing in the game shows one; with no ad (and with the test switch, which covers reward ads
        // only) its callback never runs and another is asked for. Asked straight, the slot closes at
        // once and verifies no reward.
        [Fact]
        public void AFullScreenAdWithNoAdToShowRunsNoCallback()
        {
            NewSave(0, 101);
            ShopFixture.OpenShop(ShopFixture.SystemContent, ads: true);
            ShopFixture.Run(5);
            int closed = 0;
            var verified = new List<AdsBase.AdsType>();
            Action<AdsBase.AdsType, object> onVerify = (type, args) => verified.Add(type);
            AdsBase.E_RewardVerify += onVerify;
            bool? jumped = null;
            OhayooSdkUtils.ShowFullScreenAd(j => jumped = j);
            // The handler is removed straight after the first call, so only that call could add to
            // verified.
            AdsBase.E_RewardVerify -= onVerify;
            Assert.False(jumped);
            Assert.Empty(verified);

            // The first argument is the ad type and the second the position, as AdLabels below
            // returns ("商店", "插屏").
            AdManager.ShowFullScreenAd("插屏", "商店", () => closed++);
            OhayooSdkUtils.NoAdsTest = true;
            AdManager.ShowFullScreenAd("插屏", "商店", () => closed++);
            ShopFixture.Run(2);

            // Neither call, with or without the test switch, runs the close callback.
            Assert.Equal(0, closed);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(("商店", "插屏"), AdLabels("ohayoo_game_buttonclick"));
            // The failed request leaves an error entry that begins with the method name.
            Assert.Contains(ShopFixture.Errors, e => e.StartsWith("ShowFullScreenAd"));
        }

        // Every ad button reports "shown" and "clicked" under the same position and type.
        [Fact]
        public void TheMiniGameAdButtonsAreReportedShownAndClickedUnderOneLabel()
        {
            NewSave(0, 101);
            PPE.SetInt("LittleGameTimes", 0, false);
            // The mini-game play count is zeroed and its timestamp set to now before the shop
            // opens.
            PPE.SetLong("LittleGameTimeStamp", GameTimeUtil.GetUnixTime());
            ShopFixture.OpenShop(ShopFixture.SystemContent, ads: true);
            ShopFixture.Run(5);

            UIWindow start = OhayooUGUI.GetOrOpenPanelUIWindow("TetrisStartPanel");
            ShopFixture.Run(1);
            // The labels are captured before the click so the click report can be checked against
            // them.
            var shown = AdLabels("ohayoo_game_button_show");
            ((TetrisStartPanel)start.viewBehaviour).OnWatchADBtnClick();
            Assert.Equal(shown, AdLabels("ohayoo_game_button_click"));

            UIWindow finish = OhayooUGUI.GetOrOpenPanelUIWindow("TetrisFinishPanel");
            // The user data is set before the frame runs that shows the panel.
            finish.GetUserData().userNumber = 30;
            ShopFixture.Run(1);
            shown = AdLabels("ohayoo_game_button_show");
            ((TetrisFinishPanel)finish.viewBehaviour).OnPlayOneMinMoreBtnClick();
            Assert.Equal(shown, AdLabels("ohayoo_game_button_click"));
            Assert.Equal(("增加时间", "小游戏时间"), shown);
        }

        // ---- account, real-name, anti-addiction, age notice ---------------------------------------------

        [Fact]
        public void TheSdkStartsNobodySignsInTheRealNameStaysUnverifiedAndTheAgeNoticeCloses()
        {
            NewSave(0, 101);
            ShopFixture.OpenShop(ShopFixture.SystemContent);

            Assert.True(OhayooSdkUtils.IsSdkInitFinished());
            Assert.False(MonoSingleton<AntiAddition>.Instance.IsAdult);
            Assert.NotNull(LGAbsRealName.GlobalAntiAddictionCallback);
            Assert.True(OhayooSdkUtils.IsVisitor());

            var answers = new List<string>();
            OhayooSdkUtils.AccountLogin((ok, result) => answers.Add("login " + ok));
            // Only the text before the first colon of the result is kept.
            OhayooSdkUtils.RealNameVerified((ok, result) => answers.Add("verify " + ok + " " + ((string)result).Split(':')[0]));
            OhayooSdkUtils.RealNameCheck((ok, verified, adult) => answers.Add("check " + ok + " " + verified + " " + adult));
            // None of the callbacks runs during the calls themselves; the answers arrive on the
            // next frame in call order.
            Assert.Empty(answers);
            ShopFixture.Run(1);
            Assert.Equal(new[] { "login False", "verify False RealNameVerified OnFail", "check True False False" }, answers);
            Assert.Null(OhayooSdkUtils.GetUser());

            MonoSingleton<LoadingManager>.Instance.ShowAge();
            var notice = (RightAgePanel)UnityEngine.Object.FindObjectOfType(typeof(RightAgePanel));
            Assert.Same(MonoSingleton<LoadingManager>.Instance.transform, notice.transform.parent);
            notice.ClickClose();
            ShopFixture.Run(1);
            // Unity's bool conversion of a destroyed object is false, so this checks that closing
            // destroyed the notice.
            Assert.False(notice);
        }

        // ---- reporting ----------------------------------------------------------------------------------

        [Fact]
        public void AnEventReachesTheSdkWithTheHeadFilledFromTheModules()
        {
            NewSave(150, 101);
            ShopFixture.OpenShop(ShopFixture.SystemContent);
            // Three seconds of play time puts the reported playtime at 3000 ms or more.
            ShopFixture.RunSeconds(3f);
            TapPlus();
            ShopFixture.Run(2);

            ((RackItemPanel)Window("RackItemPanel").viewBehaviour).OnClickBuy();

            JObject item = LastEvent("ohayoo_game_item");
            Assert.Equal(102, (int)item["itemID"]);
            Assert.Equal("android", (string)item["os"]);
            // With 150 gold and item 102 priced at 40, 110 gold is left after the purchase.
            Assert.Equal(110, (int)item["money"]);
            Assert.Equal(Module<BalanceModule>().GetCurrency(BalanceModule.ECurrencyType.eCT_Dentiment), (int)item["clout"]);
            Assert.Equal(1, (int)item["playday"]);
            Assert.Equal(102, (int)item["itemIDNow"]);
            Assert.Equal(Module<NPCModule>().npcBIData.ServedPurchaseNPCCount, (int)item["buypassNow"]);
            Assert.Equal(Module<BalanceModule>().AllGold, (int)item["moneyall"]);
            Assert.InRange((int)item["playtime"], 3000, (int)(ShopFixture.Game.TotalGameTime * 1000));
            JObject gold = LGSDKCore.AppLogService.ReportedEvents.Where(e => e.Key == "ohayoo_game_moneyflow")
                .Select(e => JObject.Parse(e.Value)).Last(e => (int)e["moneytype"] == 0);
            // The expected values are 1 for addorreduce, 40 gold spent (150 − 110) and 110 gold
            // left.
            Assert.Equal(new[] { 1, 40, 110 }, new[] { "addorreduce", "mchange", "moneyleft" }.Select(k => (int)gold[k]));
            Assert.Equal("购买货品", (string)gold["reason"]);
        }

        // A head goes back to the pool with its head fields (the event's own ones dropped), so the next
        // event's head has the same fields.
        [Fact]
        public void AReportedHeadGoesBackToThePoolWithItsHeadFields()
        {
            NewSave(0, 101);
            ShopFixture.OpenShop(ShopFixture.SystemContent);
            Dictionary<string, object> head = BIHelper.instance.GetLogHead();
            // ToList copies the keys, because the head itself is changed by the Add and the report
            // below.
            List<string> headFields = head.Keys.ToList();
            Assert.Contains("playtime", headFields);
            Assert.Contains("moneyall", headFields);

            head.Add("tutorial_index", 3);
            BIHelper.instance.ReportWithHead("ohayoo_game_tutorial", head);

            // The tutorial_index field added for this event is gone again, leaving only the head
            // fields.
            Assert.Equal(headFields, head.Keys);
            Assert.Equal(3, (int)LastEvent("ohayoo_game_tutorial")["tutorial_index"]);
        }

        static void TapPlus()
        {
            var plus = (MerchandiseAdd)UnityEngine.Object.FindObjectOfType(typeof(MerchandiseAdd));
            // The plus sign's world position goes through the main camera to a screen point, which
            // is where the tap is raised.
            Vector3 screen = ShopFixture.Game.MainCamera.WorldToScreenPoint(plus.transform.position);
            EasyTouch.RaiseTap(new Vector2(screen.x, screen.y));
            ShopFixture.Run(1);
        }
    }
}
