/*
 * Drives the customer stories end to end from saved data: each test writes PlayerPrefs through
 * SaveShop and PPE, boots the shop with Open, then steps frames, taps customers or calls panel
 * handlers, and checks NPC states, bubble and panel texts, gold and the data saved back. Order
 * matters: SaveShop is the only engine reset, because OpenShop boots on the engine as it is, so
 * every PPE write must come after SaveShop and before Open. A second SaveShop inside one test
 * starts over with a new data folder. Each test that ends by checking ShopFixture.Errors requires
 * that no error or exception was logged since that reset.
 */
using System.Collections.Generic;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using Xunit;
using ZalvaNor.Game;
using ZBS;
using static Game.Tests.ShopSteps;

namespace Game.Tests
{
    /// <summary>
    /// Chat customers and their story chat, customers chatting with each other, the goose,
    /// calling customers in from the HUD: from a saved game, through NPCModule's spawning, the NPC
    /// states, DialogueModule, the panels, taps through EasyTouch and frames.
    /// </summary>
    public class StoryTests
    {
        /// <summary>
        /// A saved game with the given goods bought, the litter swept (none lies over a customer), no
        /// customer queued and the queue just topped up.
        /// </summary>
        internal static void SaveShop(params int[] bought)
        {
            // NewEngine points PlayerPrefs at a new empty temp folder, so these writes and
            // SaveGame's are all the saved data the game boots with.
            ShopFixture.NewEngine();
            ShopFixture.SaveGame(0, bought);
            PPE.SetObject("GarbageData", new HashSet<string> { "litter-1", "litter-2" }, false);
            // With no queued customers and the top-up time set to now, the queue does not grow at
            // boot; tests that want it to grow overwrite LastGenQueueCountTime after this call,
            // since the later write wins.
            PPE.SetInt("NormalNPCQueueCount", 0, false);
            PPE.SetLong("LastGenQueueCountTime", GameTimeUtil.GetUnixTime(), false);
        }

        /// <summary>
        /// OpenShop rather than StartShop, so the engine is not reset and the data SaveShop wrote
        /// is what the game reads; the extra ten frames let the shop scene settle before a test
        /// polls it.
        /// </summary>
        internal static void Open()
        {
            ShopFixture.OpenShop(ShopFixture.StoryContent);
            ShopFixture.Run(10);
        }

        /// <summary>
        /// The chat pair's leader is the ChatNPC whose data has npcIndex 0; it returns null until
        /// the pair has spawned, so callers poll it through RunUntil.
        /// </summary>
        static ChatNPC ChatLeader()
        {
            foreach (ChatNPC npc in Object.FindObjectsOfType<ChatNPC>())
                if (npc.NpcData<ChatNPCData>().npcIndex == 0)
                    return npc;
            return null;
        }

        // ---- a chat customer -----------------------------------------------------------------------------

        [Fact]
        public void AChatCustomerShowsDotsChatsAtTheCounterWithAChoiceIsRewardedAndLeaves()
        {
            SaveShop(101);
            // The test expects a chat pair to come with this count of normal customers saved.
            PPE.SetObject("ChatNPCInfo", new ChatNPCInfo { normalNPCCount = 2 }, false);
            Open();

            // At 30 frames per second, 300 frames allow about 10 s of game time for the leader to
            // appear.
            Assert.True(ShopFixture.RunUntil(() => ChatLeader() != null, 300));
            ChatNPC dora = ChatLeader();
            Assert.Equal(4, dora.cfgId);
            UINPCHeadItem head = dora.UIRoot.uiNPCHeadItem;
            Assert.True(ShopFixture.RunUntil(() => head.gameObject.activeSelf, 300));
            Assert.True(head.ellipsis.activeSelf);
            // The other ChatNPC is the follower; it stays in ChatFollow while the leader shows its
            // dots.
            ChatNPC eli = System.Array.Find(Object.FindObjectsOfType<ChatNPC>(), n => n != dora);
            Assert.Equal(5, eli.cfgId);
            Assert.Equal("ChatFollow", State(eli));

            // The tap switches the leader's state in the same frame, so the next assert needs no
            // frames in between.
            TapAt(dora.transform.position);
            Assert.Equal("ChatMoveToCounterState", State(dora));
            Assert.True(ShopFixture.RunUntil(() => State(dora) == "Chat", 600));
            // A few frames let the chat panel open before View looks it up.
            ShopFixture.Run(3);
            var chat = View<ChatPanel>("ChatPanel");
            Assert.Equal("A discount?", chat.title.text);
            Assert.Equal("We heard you sell great snacks.", dora.UIRoot.uiNPCDialogue.dialogueText.text);
            Assert.False(chat.bottom.activeSelf);

            // Advancing the chat shows the follower's line and, with it, the two choices.
            chat.OnButtonClick();
            Assert.Equal("Can we get a discount?", eli.UIRoot.uiNPCDialogue.dialogueText.text);
            Assert.True(chat.bottom.activeSelf);
            Assert.Equal("Sure, 10% off!", chat.chatItems[0].text.text);
            Assert.Equal("Sorry, prices are fixed.", chat.chatItems[1].text.text);

            var ends = new List<int>();
            // The listener records only the result argument; Messenger listeners are cleared on
            // the next engine reset, so it does not outlive this test.
            Messenger.AddListener<int, List<string>, int, int>("MN_OnChatEnd", (id, group, result, value) => ends.Add(result));
            chat.chatItems[0].OnSelect();
            Assert.Equal("Great, we'll be back!", dora.UIRoot.uiNPCDialogue.dialogueText.text);
            chat.OnButtonClick();
            // Picking the first choice ends the chat with result 1, sent exactly once.
            Assert.Equal(new List<int> { 1 }, ends);
            Assert.Equal("CommonLeaveState", State(dora));
            Assert.Null(Window("ChatPanel"));
            // The offline rate (0 + OffLineBaseAdd 5) times ChatRewardParam 0.5, rounded down.
            Assert.Equal(2, Gold);

            // Two frames give the award panel time to open after the chat closes.
            ShopFixture.Run(2);
            var award = View<DialogueAwardsPanel>("DialogueAwardsPanel");
            Assert.Equal("X2", award.addCount.text);
            award.Receive();
            Assert.Null(Window("DialogueAwardsPanel"));

            // Unity's bool test on an object is false once it is destroyed, so this waits up to
            // 900 frames (30 s) for both customers to walk out and be removed.
            Assert.True(ShopFixture.RunUntil(() => !dora && !eli, 900));
            // The finished chat order is saved, so this pair's chat does not come again.
            Assert.Contains(400001, ((ChatNPCInfo)PPE.GetObject("ChatNPCInfo")).finishedChatOrder);
            Assert.Empty(ShopFixture.Errors);
        }

        /// <summary>
        /// A saved game in which Cleo (loop order 200002) is the next customer, with the NPC's own chat
        /// done, no special visitor or only-chat customer due, and one customer queued.
        /// </summary>
        static void SaveCleoComesNext()
        {
            SaveShop(101, 102);
            PPE.SetObject("MerchandiseBuyItemTimes", new Dictionary<int, int> { { 102, 1 } }, false);
            PPE.SetObject("ChatNPCInfo", new ChatNPCInfo { finishedChatOrder = new List<int> { 400001 } }, false);
            PPE.SetBool("bSequenceOrderFinish", true, false);
            PPE.SetIntList("UsedLoopOrderList", new List<int> { 200001 }, false);
            // A countdown of 10000 keeps the goose away; the goose test saves 0 to bring it at
            // once.
            PPE.SetObject("SpecialNPCInfo", new SpecialNPCInfo { unlockItemId = 102, nextGenCountdown = 10000 }, false);
            // An only-chat visitor who just left keeps the next one from coming; the only-chat
            // test omits this write and Finn comes.
            PPE.SetObject("OnlyChatNPCInfo", new OnlyChatNPCInfo { lastOnlyChatNPCLeaveTime = GameTimeUtil.GetUnixTime() }, false);
            PPE.SetInt("NormalNPCQueueCount", 1, false);
        }

        [Fact]
        public void ACustomerWithAChatOrderWaitsAfterPayingAndChatsWhenTapped()
        {
            SaveCleoComesNext();
            Open();

            Assert.True(ShopFixture.RunUntil(() => Find<PurchaseNPC>() != null, 300));
            PurchaseNPC cleo = Find<PurchaseNPC>();
            Assert.Equal(3, cleo.cfgId);
            // The chat order is attached after the customer spawns, so it is polled rather than
            // read at once.
            Assert.True(ShopFixture.RunUntil(() => cleo.NpcData().ChatOrder != null, 300));
            Assert.Equal(400002, cleo.NpcData().ChatOrder.Id);

            UINPCHeadItem head = cleo.UIRoot.uiNPCHeadItem;
            // Waits for the head item without dots, that is the buy icon, before tapping, so the
            // tap sends the customer to buy.
            Assert.True(ShopFixture.RunUntil(() => head.gameObject.activeSelf && !head.ellipsis.activeSelf, 300));
            TapAt(cleo.transform.position);
            Assert.True(ShopFixture.RunUntil(() => State(cleo) == "CheckOutState", 600));
            int wanted = cleo.NpcData<PurchaseNPCData>().ItemId;
            // Taps the good this customer wants, read from its own data, to complete the purchase.
            TapAt(Module<MerchandiseModule>().GetMerchandiseInst(wanted).transform.position);
            // After paying, a customer with a chat order waits with dots instead of leaving.
            Assert.True(ShopFixture.RunUntil(() => State(cleo) == "WaitChat", 300));
            Assert.True(head.ellipsis.activeSelf);

            TapAt(cleo.transform.position);
            Assert.Equal("Chat", State(cleo));
            ShopFixture.Run(3);
            var chat = View<ChatPanel>("ChatPanel");
            Assert.Equal("Anything new?", chat.title.text);
            Assert.Equal("Do you have anything new?", cleo.UIRoot.uiNPCDialogue.dialogueText.text);
            // The first click shows the shopkeeper's reply; the next two clicks finish the chat
            // and send the customer out.
            chat.OnButtonClick();
            Assert.Equal("New goods come in every week!", Module<NPCModule>().ShopKeeper.UIRoot.uiNPCDialogue.dialogueText.text);
            chat.OnButtonClick();
            chat.OnButtonClick();
            Assert.Equal("CommonLeaveState", State(cleo));
            Assert.Equal(2, Gold);

            Assert.True(ShopFixture.RunUntil(() => !cleo, 900));
            var info = (ChatNPCInfo)PPE.GetObject("ChatNPCInfo");
            Assert.Contains(400002, info.finishedChatOrder);
            // After the chat, the saved count of normal customers is 1.
            Assert.Equal(1, info.normalNPCCount);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void AnOnlyChatVisitorComesOnceHisGoodsSellChatsWithTheShopkeeperAndIsDoneForTheRound()
        {
            SaveShop(101, 102);
            // Good 102 counted as sold once, with no OnlyChatNPCInfo saved, is what lets Finn come
            // in this test.
            PPE.SetObject("MerchandiseBuyItemTimes", new Dictionary<int, int> { { 102, 1 } }, false);
            Open();

            Assert.True(ShopFixture.RunUntil(() => Find<OnlyChatNPC>() != null, 300));
            OnlyChatNPC finn = Find<OnlyChatNPC>();
            Assert.Equal(6, finn.cfgId);
            UINPCHeadItem head = finn.UIRoot.uiNPCHeadItem;
            Assert.True(ShopFixture.RunUntil(() => head.gameObject.activeSelf, 300));
            // Clicking the head item starts the chat here; the other tests tap the customer's
            // position instead.
            head.OnClick();
            Assert.True(ShopFixture.RunUntil(() => State(finn) == "Chat", 600));
            ShopFixture.Run(3);
            var chat = View<ChatPanel>("ChatPanel");
            Assert.Equal("Hello there", chat.title.text);
            Assert.Equal("Just passing by to say hi.", finn.UIRoot.uiNPCDialogue.dialogueText.text);
            chat.OnButtonClick();
            Assert.Equal("Hi Finn! Come in anytime.", Module<NPCModule>().ShopKeeper.UIRoot.uiNPCDialogue.dialogueText.text);
            chat.OnButtonClick();
            Assert.Equal("CommonLeaveState", State(finn));

            Assert.True(ShopFixture.RunUntil(() => !finn, 900));
            var info = (OnlyChatNPCInfo)PPE.GetObject("OnlyChatNPCInfo");
            // Only Finn's order 800001 is finished for this round.
            Assert.Equal(new List<int> { 800001 }, info.finishedOnlyChatNPCOrderId);
            // Gina (800002) may come 30 s after this order left: that time is saved.
            Assert.InRange(GameTimeUtil.GetUnixTime() - info.curRoundPreNPCOrderGenTime[800001], 0, 1);
            Assert.Empty(ShopFixture.Errors);
        }

        // ---- two customers chatting ----------------------------------------------------------------------

        static PurchaseNPC Customer(int cfgId)
        {
            // Returns the first customer in the scene with that config id, or null when none has
            // it.
            return System.Array.Find(Object.FindObjectsOfType<PurchaseNPC>(), n => n.cfgId == cfgId);
        }

        /// <summary>
        /// NPCModule's periodic check pairs two customers who know each other (EEDialog: Amy with Ben)
        /// while both are free to chat (State 1: from the bubble time to the buy icon) and starts one of
        /// their chats on both: Ben leads it, the group is the shopkeeper, Ben and Amy, so each line shows
        /// over the customer it belongs to. Then both go back to shopping; the chat cooldown keeps them
        /// from starting again before the buy icon comes.
        /// </summary>
        [Fact]
        public void TwoCustomersWhoKnowEachOtherChatInBubblesAndGoOnShopping()
        {
            SaveShop(101);
            // Both customers are restored into the scene from the save, so they are present at
            // boot and read without polling.
            PPE.SetObject("NPCInScene", new List<SceneNPCInfo> { new SceneNPCInfo(200003, "amy"), new SceneNPCInfo(200001, "ben") }, false);
            Open();
            PurchaseNPC amy = Customer(1);
            PurchaseNPC ben = Customer(2);
            Assert.Equal("EnterAndPatrolState", State(amy));

            Assert.True(ShopFixture.RunUntil(() => State(amy) == "EEChat", 300));
            Assert.Equal("EEChat", State(ben));
            ShopFixture.Run(2);
            // Chat 1100 opens with Amy's line, chat 1110 with Ben's.
            bool amyFirst = amy.UIRoot.uiNPCDialogue.gameObject.activeSelf;
            // Which of the two chats is started is not fixed, so the test tells them apart by
            // whose bubble shows first and checks the matching lines.
            PurchaseNPC first = amyFirst ? amy : ben, second = amyFirst ? ben : amy;
            Assert.Equal(amyFirst ? "Ben! Long time no see." : "Amy, try the cookies!", first.UIRoot.uiNPCDialogue.dialogueText.text);
            Assert.False(second.UIRoot.uiNPCDialogue.gameObject.activeSelf);
            Assert.Null(Window("ChatPanel"));
            // Just over 2 s of frames: by then the second line shows and the first bubble is
            // hidden.
            ShopFixture.RunSeconds(2.1f);
            Assert.Equal(amyFirst ? "Amy! You shop here too?" : "I will, thanks Ben.", second.UIRoot.uiNPCDialogue.dialogueText.text);
            Assert.False(first.UIRoot.uiNPCDialogue.gameObject.activeSelf);

            Assert.True(ShopFixture.RunUntil(() => State(amy) == "EnterAndPatrolState", 300));
            Assert.Equal("EnterAndPatrolState", State(ben));
            Assert.False(amy.UIRoot.uiNPCDialogue.gameObject.activeSelf || ben.UIRoot.uiNPCDialogue.gameObject.activeSelf);
            // Chatting earns no gold; nothing has been bought yet.
            Assert.Equal(0, Gold);
            // Back to shopping: the buy icon comes, with no second chat on the way.
            ShopFixture.RunUntil(() => amy.UIRoot.uiNPCHeadItem.gameObject.activeSelf || State(amy) == "EEChat", 300);
            Assert.True(amy.UIRoot.uiNPCHeadItem.gameObject.activeSelf);
            Assert.Equal("EnterAndPatrolState", State(ben));
            Assert.Empty(ShopFixture.Errors);
        }

        // ---- calling customers in from the HUD ----------------------------------------------------------

        static NPCItem CustomerButton()
        {
            return View<MainPanel>("MainPanel").npcItem;
        }

        /// <summary>
        /// Customers queued and not yet in the scene.
        /// </summary>
        static int Waiting => Module<NPCModule>().GetWaitingNPCCount();

        [Fact]
        public void TheHudButtonCallsCustomersInAndHandsOutFlyersOnACooldown()
        {
            SaveShop(101);
            Open();
            NPCItem button = CustomerButton();
            Assert.True(button.ForGuestBtn.activeSelf);
            Assert.True(button.LeafletsBtn.activeSelf);
            Assert.False(button.waitingQueue.activeSelf);
            int called = 0;
            // Adds up the count each MN_ManuallyAddCustom message carries: 1 per filled bar, 3 per
            // round of flyers.
            Messenger.AddListener<int>("MN_ManuallyAddCustom", n => called += n);

            // CallInBar 25: four taps fill the bar and queue one customer.
            for (int i = 0; i < 3; i++)
                button.OnAttrackCustomBtnClick();
            // After three taps the bar is showing but not full, and no one is queued.
            Assert.True(button.attrackCustomPrgressBar.gameObject.activeSelf);
            Assert.Equal(0, Waiting);
            button.OnAttrackCustomBtnClick();
            Assert.Equal(1, Waiting);
            Assert.Equal(1, called);
            Assert.True(button.waitingQueue.activeSelf);
            Assert.Equal("X 1", button.waitingQueueCountText.text);
            // The queued customer walks in within 150 frames (5 s), emptying the queue.
            Assert.True(ShopFixture.RunUntil(() => Find<PurchaseNPC>() != null, 150));
            Assert.Equal(0, Waiting);
            // The taps' frame animation has played and rests on its finish frame.
            var shown = new HashSet<string>();
            // Samples the animation's sprite over 20 frames; a set holding only one name shows it
            // stays on that frame.
            for (int i = 0; i < 20; i++, ShopFixture.Run(1))
                shown.Add(button.uIFrameAnimation.GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Equal(new[] { "Rattle_1" }, shown);

            // Flyers: the shop is left for a moment, and three customers come over about 6 s.
            button.OnInviteCustomBtnClick();
            Assert.False(Module<OutsideShopModule>().IsOutsideShop);
            // 1 customer from the bar plus 3 from the flyers makes 4.
            Assert.Equal(4, called);
            Assert.InRange(GameTimeUtil.GetUnixTime() - PPE.GetLong("LastInviteCustomTime", 0), 0, 1);
            // The cooldown has just started, so the remaining time reads 4 or 5 minutes.
            Assert.Matches("^[45]:[0-5][0-9]$", button.inviteCustomCDText.text);
            ShopFixture.RunSeconds(6.5f);
            // All four called customers are either still queued or already in the scene after 6.5
            // s.
            Assert.Equal(4, Waiting + Module<NPCModule>().GetSceneNPCCount());

            // Again during the cooldown: the offer to skip it with an ad, which without an ad does nothing.
            button.OnInviteCustomBtnClick();
            ShopFixture.Run(2);
            var offer = View<AttractCustomPanel>("AttractCustomPanel");
            Assert.StartsWith("Hand out flyers again in <color=#C74709>", offer.InfoText.text);
            // With no ad shown nothing is called, so the count stays 4 and the offer stays open.
            offer.OnPlayADClick();
            ShopFixture.Run(2);
            Assert.Equal(4, called);
            Assert.NotNull(Window("AttractCustomPanel"));

            // A watched ad (the game's test switch) hands the flyers out at once.
            OhayooSdkUtils.NoAdsTest = true;
            try
            {
                offer.OnPlayADClick();
            }
            finally
            {
                // The switch is static, so it is turned off in finally, even if the call throws,
                // and later tests still run without it.
                OhayooSdkUtils.NoAdsTest = false;
            }
            // The ad hands out another round of 3 flyers: 4 plus 3 makes 7.
            Assert.Equal(7, called);
            Assert.Null(Window("AttractCustomPanel"));
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void TheButtonCallsNoOneBeforeTheShopHasCustomersOrWhenTheQueueIsFull()
        {
            // Nothing bought yet: the customers' system is still locked.
            SaveShop();
            Open();
            NPCItem button = CustomerButton();
            for (int i = 0; i < 4; i++)
                button.OnAttrackCustomBtnClick();
            button.OnInviteCustomBtnClick();
            Assert.Equal(0, Waiting);
            // No invite time is written, so no flyer cooldown starts while customers are locked.
            Assert.Equal(0L, PPE.GetLong("LastInviteCustomTime", 0));

            // CusWaitMax2 is 8.
            SaveShop(101);
            // With 8 queued the queue is full, so neither the bar nor the flyers add anyone.
            PPE.SetInt("NormalNPCQueueCount", 8, false);
            Open();
            button = CustomerButton();
            button.OnAttrackCustomBtnClick();
            button.OnInviteCustomBtnClick();
            ShopFixture.Run(2);
            Assert.Equal(8, Waiting);
            Assert.False(button.attrackCustomPrgressBar.gameObject.activeSelf);
            Assert.Equal("The queue is full.", ((TopTipPanel)Window("TopTip", "Top").viewBehaviour).tipText.text);
            Assert.Equal(0L, PPE.GetLong("LastInviteCustomTime", 0));
        }

        [Fact]
        public void TheQueuesUrgingBubblesComeOnceTheQueueShowsEvenIfTheirWaitRanOutBefore()
        {
            // UrgeChatTime 20-40 s: the first wait runs out while the customers are still locked.
            SaveShop();
            PPE.SetInt("NormalNPCQueueCount", 8, false);
            Open();
            NPCItem button = CustomerButton();
            // 41 s is past the longest wait of 40 s, so the first urging time has passed before
            // the queue can show.
            ShopFixture.RunSeconds(41f);
            Assert.False(button.waitingQueue.activeSelf);

            // Buying the first good unlocks the customers and lets the queue show.
            Assert.True(Module<MerchandiseModule>().BuyItem(101));
            Assert.True(ShopFixture.RunUntil(() => button.waitingQueue.activeSelf, 300));
            // Up to 2400 frames, 80 s, for the urging bubble, twice the longest wait.
            Assert.True(ShopFixture.RunUntil(() => button.waitMsg.activeSelf, 2400));
            Assert.Contains(button.waitMsgText.text, new[] { "Any customers coming?", "It's quiet today..." });
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void TappingOnDuringTheFlyerCooldownOffersTheAd()
        {
            SaveShop(101);
            // An invite time of now means the flyer cooldown is running from the start.
            PPE.SetLong("LastInviteCustomTime", GameTimeUtil.GetUnixTime(), false);
            Open();
            NPCItem button = CustomerButton();
            // CallSomeInParam2: the 10th tap within a minute.
            for (int i = 0; i < 9; i++)
                button.OnAttrackCustomBtnClick();
            Assert.Null(Window("AttractCustomPanel"));
            button.OnAttrackCustomBtnClick();
            ShopFixture.Run(2);
            Assert.Equal("Watch an ad to hand out flyers now.", View<AttractCustomPanel>("AttractCustomPanel").InfoText.text);
            // Ten taps at four per customer queue two customers (10 / 4 = 2, rounded down); the
            // save queued none.
            Assert.Equal(2, Waiting);
        }

        [Theory]
        [InlineData(45, null, 2)]
        [InlineData(1000, null, 5)]
        [InlineData(1000, "tutorial_Drainage2", 1)]
        public void TheQueueGrowsByOneEveryCustomerCdUpToItsMaxOnceTheTutorialIsDone(int secondsAgo, string unfinishedTutorial, int queued)
        {
            // CustomerCD 20 s, CusWaitMax 5; while the last flyer tutorial is not done the queue does not
            // grow by itself (that tutorial brings its own customer).
            SaveShop(101);
            // Marks every tutorial done except the one named; with null none is left open.
            ShopFixture.SaveTutorialsDoneBut(unfinishedTutorial);
            // Overrides the time SaveShop set: 45 s ago gives 45 / 20 = 2 customers; 1000 s ago
            // would give 50, capped at 5.
            PPE.SetLong("LastGenQueueCountTime", GameTimeUtil.GetUnixTime() - secondsAgo, false);
            Open();
            Assert.Equal(queued, Waiting);
        }

        // ---- the goose -----------------------------------------------------------------------------------

        [Fact]
        public void TheGooseWandersUntilTappedThenTheNetCatchesItAndCarriesItOut()
        {
            SaveShop(101, 102);
            // A countdown of 0 makes the goose due as soon as the shop opens.
            PPE.SetObject("SpecialNPCInfo", new SpecialNPCInfo { unlockItemId = 102, nextGenCountdown = 0 }, false);
            Open();

            Assert.True(ShopFixture.RunUntil(() => Find<GooseNPC>() != null, 300));
            GooseNPC goose = Find<GooseNPC>();
            Assert.Equal("GoosePatrolState", State(goose));
            Assert.False(goose.gooseNet.gameObject.activeSelf);
            Vector3 start = goose.transform.position;
            ShopFixture.RunSeconds(1f);
            // After a second of frames the goose has moved, showing that it wanders.
            Assert.NotEqual(start, goose.transform.position);

            TapAt(goose.transform.position);
            Assert.True(goose.gooseNet.gameObject.activeSelf);
            Assert.False(goose.gooseNet.catchEffect.activeSelf);

            // The net's clip: it catches the goose, flashes, and drags it away.
            goose.gooseNet.OnGooseCatched();
            Vector3 caught = goose.transform.position;
            ShopFixture.RunSeconds(0.5f);
            // Once caught, the goose stays in place until the drag begins.
            Assert.Equal(caught, goose.transform.position);
            goose.gooseNet.OnPlayEffect();
            Assert.True(goose.gooseNet.catchEffect.activeSelf);
            goose.gooseNet.OnBeginDrag();
            // Starting the drag puts the goose into its leaving state.
            Assert.Equal("ParamLeaveState", State(goose));

            Assert.True(ShopFixture.RunUntil(() => !goose, 300));
            var special = (SpecialNPCInfo)PPE.GetObject("SpecialNPCInfo");
            // After the goose leaves, the saved special visitor index moves to 1 and the leave
            // time is no earlier than the enter time.
            Assert.Equal(1, special.curIndex);
            Assert.True(special.lastLeaveTime >= special.lastEnterTime);
            Assert.Empty(ShopFixture.Errors);
        }
    }
}
