using Ohayoo.Merge.Tutorial;
using Ohayoo.Merge.Tutorial.Data;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using Xunit;
using ZalvaNor.Game;
using ZBS;
using static Game.Tests.StoryTests;
using static Game.Tests.ShopSteps;

namespace Game.Tests
{
    /// <summary>
    /// The tutorial: the fixed chain from the HUD, its steps on the game's events, its progress
    /// across a restart, its end ("MN_Tutorial_FinishFix"), and the NPC tutorials.
    /// </summary>
    public class TutorialTests
    {
        static TutorialModule Tutorials => Module<TutorialModule>();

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

        static TutorialProgressListData Saved()
        {
            return (TutorialProgressListData)PPE.GetObject("TutorialModle_Data");
        }

        /// <summary>
        /// Frames until the step's dialog shows the text and the step takes clicks (and what it lifts is
        /// up); false if not within maxFrames.
        /// </summary>
        static bool Says(string text, int maxFrames = 300)
        {
            bool shown = ShopFixture.RunUntil(() => View() != null && View().EnableClick && View().DialogBox.gameObject.activeInHierarchy
                && View().DialogBox.contentText.text == text, maxFrames);
            ShopFixture.Run(2);
            return shown;
        }

        /// <summary>A tap on the buy icon over the customer's head (the head UI's click), once it shows.</summary>
        static void TapBuyIcon()
        {
            UINPCHeadItem head = null;
            Assert.True(ShopFixture.RunUntil(() => (head = Find<PurchaseNPC>()?.UIRoot.uiNPCHeadItem) != null
                && head.gameObject.activeSelf && !head.ellipsis.activeSelf, 900));
            head.OnClick();
        }

        [Fact]
        public void ANewGameIsPlayedThroughTheFixedTutorialsByTapsOnTheScreen()
        {
            ShopFixture.NewEngine();
            Open();
            NPCItem hud = View<MainPanel>("MainPanel").npcItem;
            Vector3 rack = Find<Rack>().transform.position;

            // tutorial_StartGame: three lines, the last goes on by itself.
            Assert.True(Says("欢迎来到你的小店！从今天起，这家店就交给你来经营啦。"));
            ClickTheTutorialLine();
            Assert.True(Says("客人会进店挑选货架上的商品，到柜台付完钱再离开。"));
            ClickTheTutorialLine();
            Assert.True(Says("货架还空着呢，没有商品，客人可不会上门。", 400));

            // tutorial_LoadItem: only the lifted rack takes the tap; the step ends when the goods are shown.
            ClickTheTutorialLine();
            Assert.True(Says("点击货架，打开商品列表。"));
            TapAt(rack + new Vector3(1.5f, 0f, 0f));
            Assert.Null(Window("RackPanel"));
            TapAt(rack);
            Assert.True(ShopFixture.RunUntil(() => View<RackPanel>("RackPanel")?.GetComponentInChildren<RackCell>(false) != null));
            View<RackPanel>("RackPanel").GetComponentInChildren<RackCell>(false).OnItemClick();
            Assert.True(ShopFixture.RunUntil(() => View<RackItemPanel>("RackItemPanel") != null));
            View<RackItemPanel>("RackItemPanel").OnClickBuy();
            Assert.True(Says("货架上有了商品，客人就会陆续进店啦。", 600));

            // tutorial_BuyItem: the first customer, the goods tapped, the coins collected through Cash.OnClick.
            Assert.True(Says("第一位客人进店了！他头上冒出购物图标时点击它，请他到柜台挑选商品。", 400));
            TapBuyIcon();
            Assert.True(Says("客人想要的商品在货架上亮起来了，点击它卖给客人吧！", 600));
            TapAt(Module<MerchandiseModule>().GetMerchandiseInst(101).transform.position);
            Assert.True(Says("客人付完钱，柜台上会留下金币。点击金币把钱收起来！"));
            ShopFixture.RunSeconds(1.5f);
            // The lifted coins are the size of the coins under them.
            Assert.Equal(Find<CashContainer>().GetComponentInChildren<Cash>().transform.lossyScale, View().SpriteRoot.GetChild(0).lossyScale);
            TapAt(Find<CashContainer>().GetComponentInChildren<Cash>().transform.position);
            Assert.Equal(5, Gold);

            // tutorial_Decorate: the lifted rack opens the panel; it is closed before the last line.
            Assert.True(Says("小店看起来有点简陋，装修一下能吸引更多客人。"));
            ClickTheTutorialLine();
            Assert.True(Says("点击货架打开面板，在装修页里用金币购买新的装饰，还能提升小店的人气。"));
            TapAt(rack);
            Assert.True(ShopFixture.RunUntil(() => View<RackPanel>("RackPanel") != null));
            Assert.True(Says("人气越高，能解锁的商品就越多。看完面板就关掉它吧。"));
            View<RackPanel>("RackPanel").OnCloseClick();
            ClickTheTutorialLine();

            // tutorial_Drainage1 brings out the customer button, again after a restart.
            Assert.True(Says("店里冷清的时候，可以主动去招揽客人。"));
            Assert.False(hud.ForGuestBtn.activeInHierarchy);
            ClickTheTutorialLine();
            Assert.True(Says("这是招客按钮：连续点击它，进度条攒满就能招来一位客人。"));
            Assert.True(hud.ForGuestBtn.activeInHierarchy);
            ClickTheTutorialLine();
            ShopFixture.Restart();
            Open();
            hud = View<MainPanel>("MainPanel").npcItem;
            int finishFix = 0;
            Messenger.AddListener("MN_Tutorial_FinishFix", () => finishFix++);
            Assert.True(Says("招来的客人会在门口排队，一个接一个进店购物。"));
            Assert.True(hud.ForGuestBtn.activeInHierarchy);
            ClickTheTutorialLine();

            // tutorial_Drainage2: the step ends when the button has called a customer in, then when he buys.
            Assert.True(Says("来试试招客吧！"));
            ClickTheTutorialLine();
            Assert.True(Says("连续点击招客按钮，把进度条攒满。"));
            for (int i = 0; i < 4; i++)
                hud.OnAttrackCustomBtnClick();
            Assert.True(Says("客人来了！点击他头上的购物图标，请他到柜台挑好商品。"));
            Assert.False(hud.LeafletsBtn.activeInHierarchy);
            TapBuyIcon();
            Assert.True(Says("以后客人会自己排队上门。发传单还能一次招来好几位客人！", 600));
            Assert.True(hud.LeafletsBtn.activeInHierarchy);
            Assert.Equal(0, finishFix);
            ClickTheTutorialLine();

            Assert.Equal(1, finishFix);
            Assert.True(Tutorials.FinishedFixtutorial());
            Assert.False(View().gameObject.activeSelf);
            Assert.Equal(5, PPE.GetInt("BalanceModule_eCT_Gold"));
            Assert.Equal(new System.Collections.Generic.List<int> { 101 }, PPE.GetIntList("MerchandiseBuyItemId"));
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

            ClickTheTutorialLine();
            Assert.Equal("点击大鹅，把它赶出店去！", Dialog());
            Assert.Equal("EnterAndPatrolState", State(amy));
            TapAt(goose.transform.position);
            goose.gooseNet.OnGooseCatched();
            goose.gooseNet.OnBeginDrag();
            Assert.True(ShopFixture.RunUntil(() => !goose, 300));
            Assert.Equal("干得漂亮！大鹅还会再来捣乱，看到它就把它赶走吧。", Dialog());
            ClickTheTutorialLine();
            Assert.True(Saved().IsFinished("tutorial_Goose"));
            Assert.False(Tutorials.Running);
            Assert.True(ShopFixture.Exceptions.Count == 0, string.Join("\n", ShopFixture.Exceptions));
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void TheRichManTutorialFollowsHisPurchaseAndLiftsTheGoodsHeWants()
        {
            SaveShop(101, 102);
            ShopFixture.SaveTutorialsDoneBut("tutorial_Rich");
            PPE.SetObject("SpecialNPCInfo", new SpecialNPCInfo { curIndex = 1, nextGenCountdown = 0, unlockItemId = 102 }, false);
            Open();
            Assert.True(Says("一位大老板来逛店了，他出手可阔绰了！", 600));
            RichManNPC rich = Assert.IsType<RichManNPC>(Tutorials.currentNPC);
            ClickTheTutorialLine();
            Assert.True(Says("等大老板走到柜台，看看他想买什么。"));
            Assert.True(ShopFixture.RunUntil(() => rich.UIRoot.uiNPCHeadItem.gameObject.activeSelf, 450));
            rich.UIRoot.uiNPCHeadItem.OnClick();

            Assert.True(Says("点击货架上他想要的商品卖给他！时间一到，大老板就会离开。", 600));
            TapAt(Module<MerchandiseModule>().GetMerchandiseInst(rich.NpcData<PurchaseNPCData>().ItemId).transform.position);
            Assert.True(ShopFixture.RunUntil(() => Find<Cash>() != null, 90));
            Assert.True(Says("大老板可不常来，下次看到他可别错过！", 1800));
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
            // While one runs, the HUD's start of the fixed chain leaves its step saved under its own name.
            Messenger.Broadcast("MN_Tutorial_MainStart");
            ClickTheTutorialLine();
            Assert.Equal(1, Saved().GetTutorialData("tutorial_Talk")?.currentIndex);
            Assert.Equal("点击客人头上的气泡和他聊聊天，聊完他会满意地离开。", Dialog());
            // While one runs, a second start is refused and does not begin it again.
            Assert.False(Tutorials.StartTutorialByName("tutorial_Talk"));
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
            // tutorial_Game saved at a step it no longer has: it ends, and the next one can start.
            saved.finishedList.Remove("tutorial_Game");
            saved.SaveToData("tutorial_Game", 3);
            PPE.SetObject("TutorialModle_Data", saved);
            Open();
            Tutorials.StartTutorialByName("tutorial_Game");

            Assert.True(Tutorials.StartTutorialByName("tutorial_Talk"));
            Assert.Equal("这位客人头上冒出了省略号，他好像有话想对你说。", Dialog());
            Assert.Null(Saved().GetTutorialData("tutorial_Talk"));
        }
    }
}
