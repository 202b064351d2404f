/*
 * Runs the shop game from a saved game and checks the systems around it: panels opening on a later
 * frame and closing, music and sound switches that persist across a restart, the recorded audio
 * calls with their limits and cooldowns, the tutorial finish-all tool, string-table labels, the
 * timer manager and the camera fit. Each test resets the engine host in the constructor, writes a
 * save and opens the shop through ShopFixture, then advances frames with Run, RunSeconds or
 * RunUntil and reads windows, modules and the audio log. Dispose turns the shared default settings
 * back on because the settings module changes that static instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ClockStone;
using Ohayoo.Merge.Tutorial.Data;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalvaNor.Game;
using ZBS;
using static Game.Tests.ShopSteps;

namespace Game.Tests
{
    /// <summary>
    /// Panels, settings, audio, the GM tools, text, the timer manager and the
    /// camera fit: through Game with its modules, frames, taps through EasyTouch and panels through
    /// OhayooUGUI, from a saved game.
    /// </summary>
    public class SystemTests : IDisposable
    {
        public SystemTests()
        {
            EngineHost.Reset();
        }

        /// <summary>
        /// SettingData.Load hands out its one static default when nothing is saved, and the module flips
        /// that instance; a new process starts with it on again.
        /// </summary>
        public void Dispose()
        {
            // The field is private, so it is read by reflection; if it were renamed, GetField
            // would return null and GetValue would throw in every test's teardown.
            var defaults = (SettingData)typeof(SettingData)
                .GetField("m_defaultSettingData", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            defaults.isMusicOn = true;
            defaults.isSoundOn = true;
        }

        /// <summary>
        /// Ten frames run after opening so that panels, which are built on a later frame, exist
        /// before a test inspects them.
        /// </summary>
        static ZalvaNor.Game.Game Open(int gold, params int[] boughtItems)
        {
            ShopFixture.NewEngine();
            ShopFixture.SaveGame(gold, boughtItems);
            ZalvaNor.Game.Game game = ShopFixture.OpenShop(ShopFixture.SystemContent);
            ShopFixture.Run(10);
            return game;
        }

        /// <summary>What the audio stand-in recorded from the given entry on.</summary>
        static List<string> Played(int from = 0)
        {
            // A test notes AudioController.Log.Count before an action and passes it here to see
            // only the entries that action produced.
            return AudioController.Log.Skip(from).ToList();
        }

        /// <summary>Opens the award panel and clicks its "Receive" button (the click sound; the test calls Receive where needed).</summary>
        static DialogueAwardsPanel ClickAwardsButton()
        {
            // The user number is set before the frame that builds the view, and Run(1) lets
            // viewBehaviour exist before the "Receive" child is looked up.
            UIWindow window = OhayooUGUI.GetOrOpenPanelUIWindow("DialogueAwardsPanel");
            window.GetUserData().userNumber = 10;
            ShopFixture.Run(1);
            var panel = (DialogueAwardsPanel)window.viewBehaviour;
            panel.transform.Find("Receive").GetComponent<Button>().onClick.Invoke();
            return panel;
        }

        // ---- panels -------------------------------------------------------------------------------------

        [Fact]
        public void APanelOpensOnALaterFrameWithItsDataAndItsCloseRunsOnViewClose()
        {
            // With item 101 bought, the HUD consists of MainPanel and BalancePanel only.
            Open(0, 101);
            var hud = new List<string> { "MainPanel", "BalancePanel" };
            Assert.True(GameUtility.CheckOnlyOpenPanelWindow(hud));

            // GetOrOpenPanelUIWindow returns the window at once, but its view is null until a
            // frame passes; the user number set now is read when the view is built, so 25 shows as
            // "X25".
            UIWindow window = OhayooUGUI.GetOrOpenPanelUIWindow("DialogueAwardsPanel");
            window.GetUserData().userNumber = 25;
            Assert.Null(window.viewBehaviour);
            Assert.False(GameUtility.CheckOnlyOpenPanelWindow(hud));
            ShopFixture.Run(1);
            var awards = Assert.IsType<DialogueAwardsPanel>(window.viewBehaviour);
            Assert.Equal("X25", awards.addCount.text);

            // Receive closes the window at once, yet the view object is destroyed only on the next
            // frame, which Unity's bool conversion on the destroyed object confirms.
            awards.Receive();
            Assert.Null(Window("DialogueAwardsPanel"));
            Assert.True(GameUtility.CheckOnlyOpenPanelWindow(hud));
            ShopFixture.Run(1);
            Assert.False(awards);
            OhayooUGUI.ClosePanelUIWindow("DialogueAwardsPanel");
            Assert.NotNull(Window("MainPanel"));

            // Story scenes hide the HUD and bring it back until MainPanel's OnViewClose drops its listeners.
            int returns = 0;
            // While MainPanel is open, hiding then showing all UI raises MN_Tutorial_UIReturn
            // once; after MainPanel closes the count stays at 1.
            Messenger.AddListener("MN_Tutorial_UIReturn", () => returns++);
            Messenger.Broadcast("MN_Hide_AllUI_Real", true);
            Messenger.Broadcast("MN_Hide_AllUI_Real", false);
            Assert.Equal(1, returns);
            OhayooUGUI.ClosePanelUIWindow("MainPanel");
            Messenger.Broadcast("MN_Hide_AllUI_Real", true);
            Messenger.Broadcast("MN_Hide_AllUI_Real", false);
            Assert.Equal(1, returns);
            // The check still passes with MainPanel closed, so a listed panel being closed does
            // not fail it.
            Assert.True(GameUtility.CheckOnlyOpenPanelWindow(hud));
            // Any error the fixture recorded during the run fails the test.
            Assert.Empty(ShopFixture.Errors);
        }

        // ---- settings -----------------------------------------------------------------------------------

        [Fact]
        public void MusicAndSoundSwitchedOffStaySilentAfterARestartUntilSwitchedOnAgain()
        {
            Open(0, 101);
            SettingModule settings = Module<SettingModule>();
            Assert.True(AudioController.IsPlaying("BGM_Shop"));

            // Both switches start on and each Refresh call flips one, which is why the same calls
            // later turn them back on.
            settings.RefreshMusicState();
            settings.RefreshSoundState();
            Assert.False(AudioController.IsPlaying("BGM_Shop"));
            ClickAwardsButton();
            Assert.DoesNotContain("Play SFX_Button", Played());

            EngineHost.SendApplicationPause(true);
            ShopFixture.Restart();
            ShopFixture.OpenShop(ShopFixture.SystemContent);
            // A minute in half-second steps covers the 30 to 59 s wait of the street ambience, so
            // the empty log after the click shows that no sound at all played.
            ShopFixture.RunSeconds(60f, 0.5f);
            var saved = (SettingData)PPE.GetObject(SettingData.SaveKey);
            Assert.False(saved.isMusicOn);
            Assert.False(saved.isSoundOn);
            settings = Module<SettingModule>();
            Assert.False(settings.IsMusicOn());
            Assert.False(settings.IsSoundOn());
            ClickAwardsButton();
            Assert.Empty(Played());

            // After both switches are on again the log holds the shop music, the street ambience
            // and then the click, in that order.
            settings.RefreshMusicState();
            Assert.True(AudioController.IsPlaying("BGM_Shop"));
            settings.RefreshSoundState();
            ClickAwardsButton();
            Assert.Equal(new[] { "PlayMusic BGM_Shop", "Play AMB_Street", "Play SFX_Button" }, Played());
            Assert.Empty(ShopFixture.Errors);
        }

        // ---- audio --------------------------------------------------------------------------------------

        [Fact]
        public void TheShopPlaysItsMusicAndTheSoundsOfACustomerPayingOfSweepingAndOfBuying()
        {
            // Forty gold is enough for the purchase at the end, unlike the zero gold of the
            // refused purchase test.
            Open(40, 101);
            Assert.Equal("PlayMusic BGM_Shop", AudioController.Log[0]);

            Assert.True(ShopFixture.RunUntil(() => Find<PurchaseNPC>() != null));
            PurchaseNPC customer = Find<PurchaseNPC>();
            Assert.True(ShopFixture.RunUntil(() => customer.UIRoot.uiNPCHeadItem.gameObject.activeSelf));
            // Tapping the customer once its head item is active moves it to CheckOutState, whose
            // voice is VO_Pay.
            TapAt(customer.transform.position);
            Assert.True(ShopFixture.RunUntil(() => State(customer) == "CheckOutState"));
            Assert.Contains("Play VO_Pay", Played());
            int paying = AudioController.Log.Count;
            // Tapping the bought goods, item 101, plays the cash sound first of everything logged
            // after the customer paid.
            TapAt(Module<MerchandiseModule>().GetMerchandiseInst(101).transform.position);
            Assert.Equal("Play SFX_Cash", Played(paying).First());

            int sweeping = AudioController.Log.Count;
            TapAt(Find<SceneGarbage>().transform.position);
            Assert.Equal(new[] { "Play SFX_Sweep" }, Played(sweeping));

            // Tapping the add button opens RackItemPanel two frames later; buying there adds
            // exactly one entry.
            TapAt(Find<MerchandiseAdd>().transform.position);
            ShopFixture.Run(2);
            int buying = AudioController.Log.Count;
            ((RackItemPanel)Window("RackItemPanel").viewBehaviour).OnClickBuy();
            Assert.Equal(new[] { "Play SFX_BuyOk" }, Played(buying));
            Assert.Empty(ShopFixture.Errors);
        }

        // Clicks overlap up to MaxCount (OverRun 0 stops the oldest, OverRun 1 skips the new one); a
        // customer's voice waits for the voice cooldown and for the voice playing before it; the street
        // ambience comes after its pause (AudioBackCD 30..59 s).
        [Fact]
        public void SoundsKeepToTheirLimitsCooldownsAndPauses()
        {
            Open(0);
            AudioModule audio = Module<AudioModule>();
            int start = AudioController.Log.Count;

            // Two clicks reach the limit; the third stops the oldest click before it plays, and
            // the second 3001 adds nothing.
            audio.PlaySound(2001);
            audio.PlaySound(2001);
            audio.PlaySound(2001);
            audio.PlaySound(3001);
            audio.PlaySound(3001);
            Assert.Equal(new[] { "Play SFX_Button", "Play SFX_Button", "Stop SFX_Button", "Play SFX_Button", "Play SFX_Attract" }, Played(start));

            start = AudioController.Log.Count;
            // Right after opening, the voice cooldown holds the customer's voice back; after 10 s
            // VO_Bye plays, a voice asked for in the same frame is dropped, and one frame later
            // VO_Pay can play.
            audio.PlayNPCSound(1, "ParamLeaveState");
            Assert.Empty(Played(start));
            ShopFixture.RunSeconds(10f);
            start = AudioController.Log.Count;
            audio.PlayNPCSound(1, "ParamLeaveState");
            audio.PlayNPCSound(1, "CheckOutState");
            Assert.Equal(new[] { "Play VO_Bye" }, Played(start));
            ShopFixture.Run(1);
            audio.PlayNPCSound(1, "CheckOutState");
            Assert.Equal(new[] { "Play VO_Bye", "Play VO_Pay" }, Played(start));

            Assert.DoesNotContain("Play AMB_Street", Played());
            // Ten frames at opening, then 10 s, then 50 s put the total past the 59 s upper end of
            // the ambience pause.
            ShopFixture.RunSeconds(50f);
            Assert.Contains("Play AMB_Street", Played());
            Assert.Empty(ShopFixture.Errors);
        }

        // A refused purchase sounds; buttons of type Normal and Close click, None is silent.
        [Fact]
        public void ClickSoundsAndTheRefusedPurchase()
        {
            // With zero gold, buying from RackItemPanel is refused and logs only SFX_BuyFail.
            Open(0);
            int start = AudioController.Log.Count;
            TapAt(Find<MerchandiseAdd>().transform.position);
            ShopFixture.Run(2);
            ((RackItemPanel)Window("RackItemPanel").viewBehaviour).OnClickBuy();
            Assert.Equal(new[] { "Play SFX_BuyFail" }, Played(start));

            // The awards button's own click logs the first SFX_Button, the Close type logs the
            // second, and the None type adds nothing.
            DialogueAwardsPanel awards = ClickAwardsButton();
            ButtonSound sound = awards.GetComponentInChildren<ButtonSound>();
            sound.ButtonType = EButtonType.Close;
            sound.GetComponent<Button>().onClick.Invoke();
            sound.ButtonType = EButtonType.None;
            sound.GetComponent<Button>().onClick.Invoke();
            ShopFixture.Run(1);
            Assert.Equal(new[] { "Play SFX_BuyFail", "Play SFX_Button", "Play SFX_Button" }, Played(start));
        }

        // ---- GM tools -----------------------------------------------------------------------------------

        [Fact]
        public void TheGMConsoleStaysOffAndFinishAllSkipsEveryTutorialForGood()
        {
            // The save is built by hand, with every tutorial done except tutorial_Drainage2, and
            // PPE.Save writes it before the shop opens, so that tutorial is the one running.
            ShopFixture.NewEngine();
            ShopFixture.SaveGame(0, 101);
            ShopFixture.SaveTutorialsDoneBut("tutorial_Drainage2");
            PPE.Save();
            ShopFixture.OpenShop(ShopFixture.SystemContent);
            ShopFixture.Run(10);
            Assert.False(SRDebug.IsInitialized);
            Assert.Equal("tutorial_Drainage2", Module<TutorialModule>().CurrentTutorial);
            Assert.True(Module<TutorialModule>().Running);
            int finishFix = 0;
            Messenger.AddListener("MN_Tutorial_FinishFix", () => finishFix++);

            // FinishAll broadcasts MN_Tutorial_FinishFix; after a restart every tutorial in
            // ShopFixture.AllTutorials reads as finished and none runs, so the result was saved.
            Module<TutorialModule>().FinishAll();

            Assert.True(finishFix > 0);
            ShopFixture.Restart();
            ShopFixture.OpenShop(ShopFixture.SystemContent);
            ShopFixture.Run(10);
            TutorialProgressListData saved = Module<TutorialModule>().tutorialData;
            Assert.All(ShopFixture.AllTutorials, name => Assert.True(saved.IsFinished(name), name));
            Assert.False(Module<TutorialModule>().Running);
            Assert.Empty(ShopFixture.Errors);
        }

        // ---- text ---------------------------------------------------------------------------------------

        [Fact]
        public void LabelsShowTheirTextFromTheStringTable()
        {
            Open(0, 101);
            DialogueAwardsPanel awards = ClickAwardsButton();
            Text label = awards.transform.Find("Receive/Label").GetComponent<Text>();
            // The trailing space is part of the expected text.
            Assert.Equal("Collect ", label.text);

            // The label's own Text is used (none was set); the text follows the key on every enable; a
            // key with no row shows itself, a blank one nothing.
            TextStringTable table = label.GetComponent<TextStringTable>();
            table.key = "TID_NO_SUCH_ROW";
            label.gameObject.SetActive(false);
            label.gameObject.SetActive(true);
            Assert.Equal("TID_NO_SUCH_ROW", label.text);
            table.key = "  ";
            label.gameObject.SetActive(false);
            label.gameObject.SetActive(true);
            Assert.Null(label.text);
        }

        // ---- timer manager ------------------------------------------------------------------------------

        [Fact]
        public void TheGameDrivesTheTimerManagerFrameByFrame()
        {
            // The singleton is released before the game opens, so the timer and frame task below
            // are the only ones added in this test.
            TimerManager.Release();
            Open(0, 101);
            var fired = new List<string>();
            object owner = new object();
            TimerManager.instance.AddTimer(1000, 0, seq => fired.Add("timer"), owner);
            TimerManager.instance.AddFrameTask(3, 0, seq => fired.Add("frame"), owner);

            // At 0.1 s a frame, the 3-frame task fires in the fourth frame and the 1000 ms timer
            // fires by frame 11, 1.1 s in; the game's frame updates drive both, as the test never
            // ticks the manager itself.
            ShopFixture.Run(3, 0.1f);
            Assert.Empty(fired);
            ShopFixture.Run(1, 0.1f);
            Assert.Equal(new[] { "frame" }, fired);
            ShopFixture.Run(7, 0.1f);
            Assert.Equal(new[] { "frame", "timer" }, fired);
        }

        // ---- camera fit ---------------------------------------------------------------------------------

        [Fact]
        public void TheCameraShowsTheWholeDesignWidthOnAnyScreen()
        {
            // Screen size is static engine state, so it is put back in finally for later tests.
            int width = Screen.width, height = Screen.height;
            try
            {
                // The Shop scene's camera, fitted to its 9 x 16 design area.
                Camera camera = Open(0, 101).MainCamera;
                // Visible width is orthographicSize × 2 × aspect; at 1536 × 2048 the aspect is
                // 0.75, so keeping the width at 9 needs a size of 9 / (2 × 0.75) = 6.
                Assert.Equal(9f, camera.orthographicSize * 2f * camera.aspect, 3);

                EngineHost.SetScreenSize(1536, 2048);
                camera.GetComponent<CameraAdapter>().FitCamera();
                Assert.Equal(9f, camera.orthographicSize * 2f * camera.aspect, 3);
                Assert.Equal(6f, camera.orthographicSize, 3);
            }
            finally
            {
                EngineHost.SetScreenSize(width, height);
            }
        }
    }
}
