using HedgehogTeam.EasyTouch;
using Ohayoo.Merge.Tutorial;
using Ohayoo.Merge.Tutorial.Data;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using Xunit;
using ZalvaNor.Game;
using ZBS;
using static Game.Tests.StoryTests;

namespace Game.Tests
{
    /// <summary>
    /// J15 the tutorial: the fixed chain from the HUD, its steps on the game's events, its progress
    /// across a restart, its end ("MN_Tutorial_FinishFix"), and the NPC tutorials.
    /// </summary>
    public class TutorialTests
    {
        static TutorialModle Tutorials => Module<TutorialModle>();

        static TutorialView View()
        {
            return Tutorials._tutorialView;
        }

        /// <summary>The text of the step's dialog once it shows (its delay, then the step's).</summary>
        static string Dialog()
        {
            ShopFixture.RunSeconds(0.6f);
            TutorialDialog box = View().DialogBox;
            return box.gameObject.activeInHierarchy ? box.contentText.text : null;
        }

        static void Next()
        {
            View().OnDialogNextClick();
            ShopFixture.Run(3);
        }

        static TutorialProgressListData Saved()
        {
            return (TutorialProgressListData)PPE.GetObject("TutorialModle_Data");
        }

        [Fact]
        public void TheFirstTutorialStartsWithTheHudGoesOnByClicksResumesAfterARestartAndChainsToTheNext()
        {
            ShopFixture.NewEngine();
            Open();
            Assert.Equal("tutorial_StartGame", Tutorials.CurrentTutorial);
            Assert.Equal("欢迎来到你的小店！从今天起，这家店就交给你来经营啦。", Dialog());
            Assert.True(View().DialogBox.nextBtn.activeSelf);
            Assert.False(View().SkipBtn.gameObject.activeSelf);

            Next();
            Assert.Equal("客人会进店挑选货架上的商品，到柜台付完钱再离开。", Dialog());
            Assert.Equal(1, Saved().GetTutorialData("tutorial_StartGame").currentIndex);

            ShopFixture.Restart();
            Open();
            Assert.Equal("客人会进店挑选货架上的商品，到柜台付完钱再离开。", Dialog());

            Next();
            Assert.Equal("店长马上就到，他会坐在柜台后面帮你招呼客人。", Dialog());
            // The last step goes on by itself after its 6 s; the next tutorial of the chain starts.
            ShopFixture.RunSeconds(6f);
            Assert.True(Saved().IsFinished("tutorial_StartGame"));
            Assert.Equal("tutorial_LoadItem", Tutorials.CurrentTutorial);
            Assert.Equal("货架还空着呢，没有商品，客人可不会上门。", Dialog());
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void TheLastFixedTutorialFollowsTheCustomerButtonAndAPurchaseThenAnnouncesTheEnd()
        {
            SaveShop(101);
            ShopFixture.SaveTutorialsDoneBut("tutorial_Drainage2");
            int finishFix = 0;
            Open();
            Messenger.AddListener("MN_Tutorial_FinishFix", () => finishFix++);
            Assert.Equal("tutorial_Drainage2", Tutorials.CurrentTutorial);
            Assert.Equal("来试试招客吧！", Dialog());
            Next();
            Assert.Equal("连续点击招客按钮，把进度条攒满。", Dialog());

            // The step ends when the customer button has called a customer in, not on a click.
            NPCItem button = View<MainPanel>("MainPanel").npcItem;
            Next();
            Assert.Equal("连续点击招客按钮，把进度条攒满。", Dialog());
            for (int i = 0; i < 4; i++)
                button.OnAttrackCustomBtnClick();
            Assert.Equal("客人来了，等他走到柜台挑好商品。", Dialog());

            // ... and this one when a customer shows at the counter what he buys.
            Assert.True(ShopFixture.RunUntil(() => Find<PurchaseNPC>() != null, 300));
            PurchaseNPC customer = Find<PurchaseNPC>();
            UINPCHeadItem head = customer.UIRoot.uiNPCHeadItem;
            Assert.True(ShopFixture.RunUntil(() => head.gameObject.activeSelf && !head.ellipsis.activeSelf, 450));
            head.OnClick();
            Assert.True(ShopFixture.RunUntil(() => State(customer) == "CheckOutState", 600));
            Assert.Equal("以后客人会自己排队上门。发传单还能一次招来好几位客人！", Dialog());

            Assert.Equal(0, finishFix);
            Next();
            Assert.Equal(1, finishFix);
            Assert.True(Saved().IsFinished("tutorial_Drainage2"));
            Assert.False(Tutorials.Running);
            Assert.False(View().gameObject.activeSelf);
            Assert.True(button.LeafletsBtn.activeSelf);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void TheGooseTutorialStartsWhenTheGooseComesInAndHoldsTheOtherCustomers()
        {
            SaveShop(101, 102);
            ShopFixture.SaveTutorialsDoneBut("tutorial_Goose");
            PPE.SetObject("SpecialNPCInfo", new SpecialNPCInfo { unlockItemId = 102, nextGenCountdown = 0 }, false);
            PPE.SetObject("NPCInScene", new System.Collections.Generic.List<SceneNPCInfo> { new SceneNPCInfo(200003, "amy") }, false);
            Open();
            PurchaseNPC amy = Find<PurchaseNPC>();

            Assert.True(ShopFixture.RunUntil(() => Find<GooseNPC>() != null, 300));
            GooseNPC goose = Find<GooseNPC>();
            Assert.Null(Tutorials.Data);
            ShopFixture.RunSeconds(4.1f);
            Assert.Equal("tutorial_Goose", Tutorials.CurrentTutorial);
            Assert.Same(goose, Tutorials.currentNPC);
            Assert.Equal("哎呀，一只大鹅闯进店里来了！", Dialog());
            // The step holds every customer but the goose.
            Assert.Equal("Pause", State(amy));
            Assert.Equal("GoosePatrolState", State(goose));

            Next();
            Assert.Equal("点击大鹅，把它赶出店去！", Dialog());
            Assert.Equal("EnterAndPatrolState", State(amy));
            Vector3 screen = ShopFixture.Game.MainCamera.WorldToScreenPoint(goose.transform.position);
            EasyTouch.RaiseTap(new Vector2(screen.x, screen.y), goose.gameObject);
            goose.gooseNet.OnGooseCatched();
            goose.gooseNet.OnBeginDrag();
            Assert.True(ShopFixture.RunUntil(() => !goose, 300));
            Assert.Equal("干得漂亮！大鹅还会再来捣乱，看到它就把它赶走吧。", Dialog());
            Next();
            Assert.True(Saved().IsFinished("tutorial_Goose"));
            Assert.False(Tutorials.Running);
            Assert.True(ShopFixture.Exceptions.Count == 0, string.Join("\n", ShopFixture.Exceptions));
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void TheTalkTutorialStartsOnAChatCustomersDotsAndItsSkipButtonEndsItForGood()
        {
            SaveShop(101);
            ShopFixture.SaveTutorialsDoneBut("tutorial_Talk");
            PPE.SetObject("ChatNPCInfo", new ChatNPCInfo { normalNPCCount = 2 }, false);
            Open();
            Assert.True(ShopFixture.RunUntil(() => Tutorials.Data != null, 600));
            Assert.Equal("tutorial_Talk", Tutorials.CurrentTutorial);
            Assert.IsType<ChatNPC>(Tutorials.currentNPC);
            Assert.Equal("这位客人头上冒出了省略号，他好像有话想对你说。", Dialog());
            Assert.True(View().SkipBtn.gameObject.activeSelf);

            View().SkipBtnClick();
            Assert.False(Tutorials.Running);
            Assert.True(Saved().IsFinished("tutorial_Talk"));
            // The customer can be talked to as usual.
            Assert.Equal("EnterAndPatrolState", State(Tutorials.currentNPC ?? Find<ChatNPC>()));
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void ATutorialWaitsForTheBareShopAndRunsOneAtATime()
        {
            SaveShop(101);
            ShopFixture.SaveTutorialsDoneBut("tutorial_Talk");
            Open();
            Assert.Null(Tutorials.Data);

            // Another panel open, or the mini-game on: refused.
            OhayooUGUI.GetOrOpenPanelUIWindow("TetrisStartPanel").GetUserData().userFloat = 60f;
            Assert.False(Tutorials.StartTutorialByName("tutorial_Talk"));
            OhayooUGUI.ClosePanelUIWindow("TetrisStartPanel");
            Module<NPCModule>().PlayTetrisGame(60f);
            ShopFixture.Run(2);
            Assert.False(Tutorials.StartTutorialByName("tutorial_Talk"));
            Module<NPCModule>().TryAgain(60f);
            Find<Tetris.TetrisGame>().TetrisGameMgr.GameTimeout(false, true);
            Module<NPCModule>().DestroyTetrisGame();
            ShopFixture.Run(2);

            // A name with no tutorial file, and one already done: refused.
            Assert.False(Tutorials.StartTutorialByName("tutorial_Nothing"));
            Assert.Contains(ShopFixture.Errors, e => e.Contains("tutorial_Nothing"));
            ShopFixture.Errors.Clear();
            Assert.False(Tutorials.StartTutorialByName("tutorial_StartGame"));

            Assert.True(Tutorials.StartTutorialByName("tutorial_Talk"));
            Assert.True(Tutorials.Running);
            Assert.Equal("这位客人头上冒出了省略号，他好像有话想对你说。", Dialog());
            Next();
            Assert.Equal("点击客人头上的气泡和他聊聊天，聊完他会满意地离开。", Dialog());
            // While one runs, a second start does not begin it again.
            Tutorials.StartTutorialByName("tutorial_Talk");
            Assert.Equal("点击客人头上的气泡和他聊聊天，聊完他会满意地离开。", Dialog());
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void ATutorialThatRestartsWhenLeftUnfinishedDropsItsProgress()
        {
            SaveShop(101);
            ShopFixture.SaveTutorialsDoneBut("tutorial_Talk");
            var saved = (TutorialProgressListData)PPE.GetObject("TutorialModle_Data");
            saved.SaveToData("tutorial_Talk", 2);
            PPE.SetObject("TutorialModle_Data", saved);
            Open();

            Assert.True(Tutorials.StartTutorialByName("tutorial_Talk"));
            Assert.Equal("这位客人头上冒出了省略号，他好像有话想对你说。", Dialog());
            Assert.Null(Saved().GetTutorialData("tutorial_Talk"));
        }
    }
}
