/*
 * Plays the Tetris mini-game through the shop: a save brings the Tetris customer at the first
 * visitor check, a tap opens the start panel, and starting spends a play charge, hides the main
 * camera and pauses the customer. A round ends on timeout, on the close button or on a full board,
 * after which the finish panel pays the idle income as gold and the customer leaves. Board tests
 * write blocks straight into the Model with PlaceShape and ClearFullRows and read the PlayPanel's
 * score texts, bars and countdown. Other tests preset the saved play charges and refill stamp to
 * check refills, spending and the ad that adds charges.
 */
using Ohayoo.RDCenter.uGUI;
using Tetris;
using UnityEngine;
using Xunit;
using ZalvaNor.Game;
using ZBS;
using static Game.Tests.StoryTests;
using static Game.Tests.ShopSteps;

namespace Game.Tests
{
    /// <summary>
    /// The Tetris customer and the mini-game: the start panel and its play charges, the round
    /// (pieces, rows, score, time, the close button), the finish panel and its reward, the extra
    /// minute and the best score.
    /// </summary>
    public class TetrisTests
    {
        /// <summary>A saved game whose next special visitor (order 700001, Tess) comes at the first check.</summary>
        static void SaveTessComesNext()
        {
            SaveShop(101, 102);
            // A countdown of 0 makes the visitor check pick the next special visitor on its first
            // run.
            PPE.SetObject("SpecialNPCInfo", new SpecialNPCInfo { unlockItemId = 102, curIndex = 2, nextGenCountdown = 0 }, false);
        }

        /// <summary>Tess comes in, shows her game icon after her bubble, and the player taps her.</summary>
        static TetrisNPC TapTess()
        {
            // Up to 300 frames are allowed for the customer to arrive, and the tap waits until the
            // head item shows the game icon sprite, not just until it is active.
            Assert.True(ShopFixture.RunUntil(() => Find<TetrisNPC>() != null, 300));
            TetrisNPC tess = Find<TetrisNPC>();
            UINPCHeadItem head = tess.UIRoot.uiNPCHeadItem;
            Assert.True(ShopFixture.RunUntil(() => head.gameObject.activeSelf && head.itemIcon.sprite != null
                && head.itemIcon.sprite.name == "ui_talk_game_icon", 300));
            TapAt(tess.transform.position);
            // Two frames let the start panel's view be built before callers read it.
            ShopFixture.Run(2);
            return tess;
        }

        /// <summary>Tess tapped, the start panel's "start" pressed: the round runs.</summary>
        static TetrisGame StartRound(out TetrisNPC tess)
        {
            SaveTessComesNext();
            Open();
            tess = TapTess();
            View<TetrisStartPanel>("TetrisStartPanel").OnStartGameClick();
            ShopFixture.Run(2);
            return Find<TetrisGame>();
        }

        static PlayPanel Panel(TetrisGame game)
        {
            // Passing true also finds the panel while the game object is inactive, which tests
            // need after a round ends.
            return game.GetComponentInChildren<PlayPanel>(true);
        }

        /// <summary>One block at a piece's pivot.</summary>
        static readonly Vector2Int[] Block = { new Vector2Int(0, 0) };

        /// <summary>
        /// A cell counts as empty when a one-block piece fits there, so cells outside the board
        /// also read as not empty.
        /// </summary>
        static bool Empty(Model model, int x, int y)
        {
            return model.IsValidPosition(Block, x, y);
        }

        [Fact]
        public void TheTetrisCustomerStartsARoundThatRunsOutOfTimeAndPaysTheReward()
        {
            SaveTessComesNext();
            Open();
            TetrisNPC tess = TapTess();
            Assert.Equal("PlayTetris", State(tess));
            var start = View<TetrisStartPanel>("TetrisStartPanel");
            // A fresh save has all three charges; starting spends one, leaving 2, and the panel
            // closes at once.
            Assert.Equal("开始挑战（3/3）", start.confirmText.text);
            Assert.True(start.confirmBtn.gameObject.activeSelf);

            start.OnStartGameClick();
            Assert.Equal(2, PPE.GetInt("LittleGameTimes", 0));
            Assert.Null(Window("TetrisStartPanel"));
            ShopFixture.Run(2);
            TetrisGame game = Find<TetrisGame>();
            Assert.True(game.gameObject.activeSelf);
            // During the round the main camera is off, a full-screen mask sits on the Top layer
            // and the customer is in its Pause state.
            Assert.False(ShopFixture.Game.MainCamera.gameObject.activeSelf);
            Assert.NotNull(Window("FullScreenMask", "Top"));
            Assert.Equal("Pause", State(tess));
            Assert.True(Module<NPCModule>().IsPlayingNPCGame);

            // The falling piece goes to the left wall and down fast.
            PlayPanel panel = Panel(game);
            Assert.NotNull(game.TetrisGameMgr.currentShape);
            // Ten left presses push the piece to the left wall; holding down with null event data
            // drops it until a cell in column 0 at row 0 or 1 is taken.
            for (int i = 0; i < 10; i++)
                panel.leftButton.onClick.Invoke();
            panel.downButton.OnPointerDown(null);
            Assert.True(ShopFixture.RunUntil(() => !Empty(game.TetrisModel, 0, 0) || !Empty(game.TetrisModel, 0, 1), 90));
            panel.downButton.OnPointerUp(null);
            // A new piece has spawned after the landing, and the yellow bar shows while plenty of
            // time is left.
            Assert.NotNull(game.TetrisGameMgr.currentShape);
            Assert.True(panel.yellowBar.activeSelf);

            // The rocket sends the next piece down without holding a button.
            Shape piece = game.TetrisGameMgr.currentShape;
            panel.rocketButton.onClick.Invoke();
            // The current shape becomes a different object within 45 frames once the rocket has
            // dropped the piece.
            Assert.True(ShopFixture.RunUntil(() => game.TetrisGameMgr.currentShape != piece, 45));

            // 60 s (State 10): the bar turns red in the last 30 %, then the round ends.
            ShopFixture.RunSeconds(45f);
            Assert.True(panel.countDown.value < 0.3f);
            Assert.True(panel.redBar.activeSelf);
            Assert.True(ShopFixture.RunUntil(() => !game.gameObject.activeSelf, 600));
            Assert.True(ShopFixture.Game.MainCamera.gameObject.activeSelf);
            Assert.Null(Window("FullScreenMask", "Top"));
            Assert.False(Module<NPCModule>().IsPlayingNPCGame);
            Assert.Equal("PlayTetris", State(tess));

            ShopFixture.Run(2);
            var finish = View<TetrisFinishPanel>("TetrisFinishPanel");
            // The idle income of the goods bought: Lemonade 1 + Cookies 2.
            Assert.Equal("3", finish.rewardCountText.text);
            Assert.True(finish.playOneMinMoreBtn.activeSelf);
            // Gold is paid when the finish panel closes, and the customer then leaves; the game
            // object is destroyed one frame later and the customer within 600 frames.
            finish.OnCloseClick();
            Assert.Equal(3, Gold);
            Assert.Null(Window("TetrisFinishPanel"));
            Assert.Equal("CommonLeaveState", State(tess));
            ShopFixture.Run(1);
            Assert.False(game);
            Assert.True(ShopFixture.RunUntil(() => !tess, 600));
            Assert.Equal(1, Module<NPCModule>().GameBIData.TetrisTotalPlayCount);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void AFullRowScoresAndTheCloseButtonEndsTheRoundSavingTheBestScore()
        {
            TetrisGame game = StartRound(out TetrisNPC tess);
            PlayPanel panel = Panel(game);
            Model model = game.TetrisModel;
            // No best score is saved yet, so the panel starts at "0".
            Assert.Equal("0", panel.highScoreText.text);

            // Landed pieces fill the bottom row and put one block above it.
            for (int x = 0; x < Model.BoardWidth; x++)
                model.PlaceShape(Block, x, 0, 0);
            // The block at (3, 1) drops to (3, 0) when the full bottom row clears, scoring 100 and
            // leaving (3, 1) and (0, 0) empty.
            model.PlaceShape(Block, 3, 1, 2);
            Assert.Equal(1, model.ClearFullRows());
            Assert.Equal("100", panel.currentScoreText.text);
            Assert.False(Empty(model, 3, 0));
            Assert.True(Empty(model, 3, 1));
            Assert.True(Empty(model, 0, 0));

            // Three rows at once (the block left at (3, 0) completes the bottom one) score 500.
            for (int y = 0; y < 3; y++)
                for (int x = 0; x < Model.BoardWidth; x++)
                    if (x != 3 || y != 0)
                        model.PlaceShape(Block, x, y, 0);
            // Three rows cleared together score 500, taking the total from 100 to 600.
            Assert.Equal(3, model.ClearFullRows());
            Assert.Equal("600", panel.currentScoreText.text);

            // The close button ends the round at once and saves 600 as the best score before any
            // frame runs.
            panel.OnCloseBtnClick();
            Assert.False(game.gameObject.activeSelf);
            Assert.Equal(600, PPE.GetInt("HighestScore", 0));
            ShopFixture.Run(2);
            Assert.NotNull(View<TetrisFinishPanel>("TetrisFinishPanel"));
            // A second press does not end it again.
            panel.OnCloseBtnClick();
            // The play count stays at 1, so the second press did not end the round again.
            Assert.Equal(1, Module<NPCModule>().GameBIData.TetrisTotalPlayCount);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void TheExtraMinuteNeedsAWatchedAdAndContinuesTheSameRoundOnce()
        {
            TetrisGame game = StartRound(out TetrisNPC tess);
            PlayPanel panel = Panel(game);
            for (int x = 0; x < Model.BoardWidth; x++)
                game.TetrisModel.PlaceShape(Block, x, 0, 0);
            // One cleared row gives a score of 100 before the round is closed.
            game.TetrisModel.ClearFullRows();
            panel.OnCloseBtnClick();
            ShopFixture.Run(2);
            var finish = View<TetrisFinishPanel>("TetrisFinishPanel");
            Assert.True(finish.playOneMinMoreBtn.activeSelf);

            // No ad to watch: nothing happens.
            finish.OnPlayOneMinMoreBtnClick();
            ShopFixture.Run(2);
            Assert.False(game.gameObject.activeSelf);
            Assert.Same(finish, View<TetrisFinishPanel>("TetrisFinishPanel"));

            // A watched ad (the game's test switch) gives one more minute of the same game.
            OhayooSdkUtils.NoAdsTest = true;
            try
            {
                finish.OnPlayOneMinMoreBtnClick();
            }
            finally
            {
                OhayooSdkUtils.NoAdsTest = false;
            }
            Assert.Null(Window("TetrisFinishPanel"));
            ShopFixture.Run(2);
            // The same TetrisGame object comes back with tryTime 1, the score of 100 kept, a full
            // countdown and the customer paused again.
            Assert.True(game.gameObject.activeSelf);
            Assert.Same(game, Find<TetrisGame>());
            Assert.Equal(1, game.TetrisGameMgr.tryTime);
            Assert.Equal("100", panel.currentScoreText.text);
            Assert.Equal("100", panel.highScoreText.text);
            Assert.True(panel.countDown.value > 0.9f);
            Assert.True(panel.yellowBar.activeSelf);
            Assert.Equal("Pause", State(tess));

            // The extra minute then runs out within 2000 frames, and the finish panel no longer
            // offers another.
            Assert.True(ShopFixture.RunUntil(() => !game.gameObject.activeSelf, 2000));
            ShopFixture.Run(2);
            finish = View<TetrisFinishPanel>("TetrisFinishPanel");
            Assert.False(finish.playOneMinMoreBtn.activeSelf);
            finish.OnCloseClick();
            // Gold is 3, the reward of one round, since the first finish panel was never closed;
            // the best score stays 100.
            Assert.Equal(3, Gold);
            Assert.Equal(100, PPE.GetInt("HighestScore", 0));
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void ABoardFilledToTheTopEndsTheRound()
        {
            TetrisGame game = StartRound(out TetrisNPC tess);
            Model model = game.TetrisModel;
            // Locked blocks reach the spawn rows, leaving room for the falling piece only.
            for (int y = 0; y < Model.BoardHeight - 4; y++)
                model.PlaceShape(Block, 0, y, 0);
            // Column 0 and row BoardHeight − 5 fill the board up to the rows where pieces spawn,
            // so the held-down piece lands on top and the next one cannot fit.
            for (int x = 1; x < Model.BoardWidth; x++)
                model.PlaceShape(Block, x, Model.BoardHeight - 5, 0);
            Panel(game).downButton.OnPointerDown(null);

            Assert.True(ShopFixture.RunUntil(() => !game.gameObject.activeSelf, 300));
            Assert.True(ShopFixture.Game.MainCamera.gameObject.activeSelf);
            ShopFixture.Run(2);
            Assert.NotNull(View<TetrisFinishPanel>("TetrisFinishPanel"));
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void ClosingTheStartPanelBringsBackTheIconAndTheCustomerLeavesIfNoGameStarts()
        {
            SaveTessComesNext();
            Open();
            TetrisNPC tess = TapTess();
            // Closing the start panel brings the head icon back, and tapping the icon opens the
            // panel again and hides the icon.
            View<TetrisStartPanel>("TetrisStartPanel").OnCloseBtnClick();
            ShopFixture.Run(2);
            Assert.Null(Window("TetrisStartPanel"));
            Assert.True(tess.UIRoot.uiNPCHeadItem.gameObject.activeSelf);

            // A tap on the icon opens the panel again; closing it starts the wait again (30 s).
            tess.UIRoot.uiNPCHeadItem.OnClick();
            ShopFixture.Run(2);
            Assert.NotNull(View<TetrisStartPanel>("TetrisStartPanel"));
            Assert.False(tess.UIRoot.uiNPCHeadItem.gameObject.activeSelf);
            View<TetrisStartPanel>("TetrisStartPanel").OnCloseBtnClick();
            // After 29 s the customer is still waiting; it leaves within 60 more frames, and no
            // charge was spent, so 3 remain.
            ShopFixture.RunSeconds(29f);
            Assert.Equal("PlayTetris", State(tess));
            Assert.True(ShopFixture.RunUntil(() => State(tess) == "CommonLeaveState", 60));
            Assert.Equal(3, PPE.GetInt("LittleGameTimes", 0));
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void PlayChargesRefillWhileAwayAndAreSpentOneAGame()
        {
            // Two refills (ELSAddTime 600 s) and 5 s have passed since the stamp.
            ShopFixture.NewEngine();
            ShopFixture.SaveGame(0, 101);
            // 1205 s at 600 s a charge give two charges; the stamp moves forward 1200 s, keeping
            // the 5 s already counted, so 595 s (9 min 55 s) remain until the next one.
            long stamp = GameTimeUtil.GetUnixTime() - 1205;
            PPE.SetInt("LittleGameTimes", 0, false);
            PPE.SetLong("LittleGameTimeStamp", stamp, false);
            Open();
            Assert.Equal(2, PPE.GetInt("LittleGameTimes", 0));
            Assert.Equal(stamp + 1200, PPE.GetLong("LittleGameTimeStamp", 0));

            OhayooUGUI.GetOrOpenPanelUIWindow("TetrisStartPanel").GetUserData().userFloat = 60f;
            ShopFixture.Run(2);
            var start = View<TetrisStartPanel>("TetrisStartPanel");
            Assert.Equal("开始挑战（2/3）", start.confirmText.text);
            Assert.True(start.countdown.activeSelf);
            Assert.StartsWith("9分5", start.countdownText.text);

            // Spent below the max: the refill clock keeps running.
            start.OnStartGameClick();
            Assert.Equal(1, PPE.GetInt("LittleGameTimes", 0));
            Assert.Equal(stamp + 1200, PPE.GetLong("LittleGameTimeStamp", 0));
            ShopFixture.Run(2);
            Assert.True(Module<NPCModule>().IsPlayingNPCGame);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void WithoutAChargeTheStartPanelOffersTheAdForTwoMore()
        {
            ShopFixture.NewEngine();
            ShopFixture.SaveGame(0, 101);
            PPE.SetInt("LittleGameTimes", 0, false);
            PPE.SetLong("LittleGameTimeStamp", GameTimeUtil.GetUnixTime(), false);
            Open();
            OhayooUGUI.GetOrOpenPanelUIWindow("TetrisStartPanel").GetUserData().userFloat = 60f;
            ShopFixture.Run(2);
            var start = View<TetrisStartPanel>("TetrisStartPanel");
            Assert.False(start.confirmBtn.gameObject.activeSelf);
            Assert.True(start.addTimesBtn.gameObject.activeSelf);

            // With no charges, neither starting nor the ad button without a watched ad changes
            // anything, and no round begins.
            start.OnStartGameClick();
            start.OnWatchADBtnClick();
            ShopFixture.Run(2);
            Assert.Equal(0, PPE.GetInt("LittleGameTimes", 0));
            Assert.False(Module<NPCModule>().IsPlayingNPCGame);
            Assert.Null(Find<TetrisGame>());
            Assert.NotNull(Window("TetrisStartPanel"));

            // A watched ad (the game's test switch) gives two charges, never more than ELSPlayTimeMax 3.
            OhayooSdkUtils.NoAdsTest = true;
            try
            {
                // Each watched ad adds two charges: 0 becomes 2, then 2 + 2 is capped at 3.
                start.OnWatchADBtnClick();
                Assert.Equal(2, PPE.GetInt("LittleGameTimes", 0));
                Assert.Equal("开始挑战（2/3）", start.confirmText.text);
                Assert.True(start.confirmBtn.gameObject.activeSelf);
                start.OnWatchADBtnClick();
                Assert.Equal(3, PPE.GetInt("LittleGameTimes", 0));
            }
            finally
            {
                OhayooSdkUtils.NoAdsTest = false;
            }
        }
    }
}
