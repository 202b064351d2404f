/*
 * Drives customers end to end through the running shop. Each test opens the shop with Open,
 * passing a number and item ids, sometimes with a callback that writes saved values into PPE. It
 * then advances frames with ShopFixture.RunUntil or RunSeconds and taps customers, rack goods or
 * head icons, checking each customer's progress by the name State returns. Results are read from
 * the scene objects, the modules and the saved PPE values, and every test ends by requiring that
 * ShopFixture logged no errors.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZalvaNor.Game;
using ZBS;
using static Game.Tests.ShopSteps;

namespace Game.Tests
{
    /// <summary>
    /// Purchase customers, angry customers, the wealthy customer: from a saved game, through
    /// NPCModule's spawning, the NPC states, taps through EasyTouch and frames.
    /// </summary>
    public class CustomerTests
    {
        /// <summary>A saved game in which no customer is queued and the queue was just topped up.</summary>
        static void SaveNoQueue()
        {
            // Both writes pass save = false, so they sit in PPE's memory rather than on disk; a
            // queue count of zero keeps the saved queue from supplying normal customers.
            PPE.SetInt("NormalNPCQueueCount", 0, false);
            PPE.SetLong("LastGenQueueCountTime", GameTimeUtil.GetUnixTime(), false);
        }

        static List<PurchaseNPC> Customers()
        {
            // The list keeps the order FindObjectsOfType returns; the queue test compares it with
            // config ids 1, 2, 3 in that order.
            return new List<PurchaseNPC>(Object.FindObjectsOfType<PurchaseNPC>());
        }

        /// <summary>Taps the customer's head icon (its button) once shown, then waits for it at the counter.</summary>
        static void CallToCounter(NPCBase npc)
        {
            // Waits up to 450 frames for the head icon to show, taps it through its OnClick, then
            // waits up to 300 frames for the customer to reach CheckOutState.
            Assert.True(ShopFixture.RunUntil(() => npc.UIRoot.uiNPCHeadItem.gameObject.activeSelf, 450));
            npc.UIRoot.uiNPCHeadItem.OnClick();
            Assert.True(ShopFixture.RunUntil(() => State(npc) == "CheckOutState", 300));
        }

        [Fact]
        public void ACustomerPatrolsAsksWalksToTheCounterPaysAndLeaves()
        {
            // Only item 101 is passed, and the first customer is config 1, starting in
            // EnterAndPatrolState.
            Open(0, 101);
            Assert.True(ShopFixture.RunUntil(() => Find<PurchaseNPC>() != null));
            PurchaseNPC amy = Find<PurchaseNPC>();
            Assert.Equal(1, amy.cfgId);
            Assert.Equal("EnterAndPatrolState", State(amy));

            UINPCHeadItem head = amy.UIRoot.uiNPCHeadItem;
            Assert.True(ShopFixture.RunUntil(() => head.gameObject.activeSelf));
            // The head first shows the talk icon; only after the customer reaches the counter does
            // it switch to the requested item's icon and the wait mark.
            Assert.True(ShopFixture.RunUntil(() => head.itemIcon.sprite != null && head.itemIcon.sprite.name == "ui_talk_buy_icon"));
            // The patrol's last point (State 1 Param5), where the customer stands and waits.
            Assert.True(ShopFixture.RunUntil(() => ((Vector2)amy.transform.position - new Vector2(-1f, -1.5f)).magnitude < 0.01f));

            // The state is read with no frame run in between, so the tap moves the customer to
            // MoveToCounter at once.
            TapAt(amy.transform.position);
            Assert.Equal("MoveToCounter", State(amy));
            Assert.True(ShopFixture.RunUntil(() => State(amy) == "CheckOutState"));
            Assert.True(ShopFixture.RunUntil(() => head.itemIcon.sprite != null && head.itemIcon.sprite.name == "item_101"));
            Assert.True(head.waitMark.activeSelf);

            RackMerchandise lemonade = Module<MerchandiseModule>().GetMerchandiseInst(101);
            // Tapping the rack of the requested goods is the sale: the customer goes to
            // ParamLeaveState, a Cash note of 5 appears, and the buy count for 101 becomes 1.
            TapAt(lemonade.transform.position);
            Assert.True(ShopFixture.RunUntil(() => State(amy) == "ParamLeaveState"));
            Cash note = Find<Cash>();
            Assert.Equal(5, note.data.amount);
            Assert.Equal(1, Module<MerchandiseModule>().GetItemBuyTimes(101));

            // "!amy" uses Unity's object bool, true once the object is destroyed, after which the
            // scene count is zero.
            Assert.True(ShopFixture.RunUntil(() => !amy));
            Assert.Equal(0, Module<NPCModule>().GetSceneNPCCount());
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void AnAngryCustomerAsksForGoodsUnlockedButNotBoughtAndLeavesAngry()
        {
            // Only 101 is passed, while the saved AngryInfo names item and needed item 102 with
            // order 300002 and nextTime 0.
            Open(0, new[] { 101 }, () => PPE.SetObject("AngryInfo", new AngryNPCInfo { itemId = 102, needItemId = 102, orderId = 300002, nextTime = 0 }, false));

            Assert.True(ShopFixture.RunUntil(() => Find<PurchaseNPC>() != null));
            PurchaseNPC gus = Find<PurchaseNPC>();
            // The angry customer is config 11 and its data asks for 102.
            Assert.Equal(11, gus.cfgId);
            Assert.Equal(102, gus.NpcData<PurchaseNPCData>().ItemId);
            UINPCHeadItem head = gus.UIRoot.uiNPCHeadItem;
            Assert.True(ShopFixture.RunUntil(() => head.gameObject.activeSelf));

            TapAt(gus.transform.position);
            // Tapping an angry customer puts it in PurchaseAngryState with the angry mark shown
            // instead of the wait mark.
            Assert.True(ShopFixture.RunUntil(() => State(gus) == "PurchaseAngryState"));
            Assert.True(ShopFixture.RunUntil(() => head.itemIcon.sprite != null && head.itemIcon.sprite.name == "item_102"));
            Assert.True(head.angryMark.activeSelf);
            Assert.False(head.waitMark.activeSelf);

            // With no further taps it leaves within 120 frames and drops no Cash.
            Assert.True(ShopFixture.RunUntil(() => State(gus) == "ParamLeaveState", 120));
            Assert.True(ShopFixture.RunUntil(() => !gus));
            Assert.Null(Find<Cash>());
            // The item's only angry order comes again, a full wait (90 s) after this one left.
            var angry = (AngryNPCInfo)PPE.GetObject("AngryInfo");
            Assert.Equal(300002, angry.orderId);
            // The range from 85 to 90 seconds ahead of now leaves room for up to 5 seconds between
            // the leave and this check.
            Assert.InRange(angry.nextTime - GameTimeUtil.GetUnixTime(), 85, 90);
            // CurAngryRound in the saved NPCBI data counts this one angry visit.
            Assert.Equal(1, ((NPCBIData)PPE.GetObject("NPCBI")).CurAngryRound);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void TheWealthyCustomerBuysTheGoodsHeAsksForUntilHisTimeRunsOut()
        {
            Open(0, new[] { 101, 102 }, () =>
            {
                SaveNoQueue();
                // Index 1 with countdown 0 and unlockItemId 102, alongside the empty queue from
                // SaveNoQueue, so only the wealthy customer is expected.
                PPE.SetObject("SpecialNPCInfo", new SpecialNPCInfo { curIndex = 1, nextGenCountdown = 0, unlockItemId = 102 }, false);
            });

            Assert.True(ShopFixture.RunUntil(() => Find<RichManNPC>() != null, 200));
            RichManNPC rich = Find<RichManNPC>();
            UINPCHeadItem head = rich.UIRoot.uiNPCHeadItem;
            Assert.True(ShopFixture.RunUntil(() => head.gameObject.activeSelf, 200));
            TapAt(rich.transform.position);
            Assert.True(ShopFixture.RunUntil(() => State(rich) == "CheckOutState"));
            // The wealthy customer shows a progress bar at the counter, which is hidden again once
            // he reaches CommonLeaveState.
            Assert.True(rich.UIRoot.uiNPCProgressBar.gameObject.activeSelf);

            int wanted = rich.NpcData<PurchaseNPCData>().ItemId;
            TapAt(Module<MerchandiseModule>().GetMerchandiseInst(wanted).transform.position);
            Assert.True(ShopFixture.RunUntil(() => Find<Cash>() != null && Find<Cash>().gameObject.activeSelf));
            // The price depends on the goods he asked for, 5 for 101 and 8 for 102. npcType 1
            // marks the cash as his, and after each sale he asks for different goods.
            Assert.Equal(wanted == 101 ? 5 : 8, Find<Cash>().data.amount);
            Assert.Equal(1, Find<Cash>().data.npcType);
            Assert.NotEqual(wanted, rich.NpcData<PurchaseNPCData>().ItemId);

            // He keeps buying until his time runs out, given up to 900 frames; after he leaves,
            // the saved curIndex advances from 1 to 2.
            Assert.True(ShopFixture.RunUntil(() => State(rich) == "CommonLeaveState", 900));
            Assert.False(rich.UIRoot.uiNPCProgressBar.gameObject.activeSelf);
            Assert.True(ShopFixture.RunUntil(() => !rich, 900));
            var special = (SpecialNPCInfo)PPE.GetObject("SpecialNPCInfo");
            Assert.Equal(2, special.curIndex);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void CustomersComeUpToTheShopCapAndTakeTheCounterSpotsInTurn()
        {
            Open(0, new[] { 101, 102 }, () =>
            {
                // Five customers are saved as queued, with the queue refill time set to now.
                PPE.SetInt("NormalNPCQueueCount", 5, false);
                PPE.SetLong("LastGenQueueCountTime", GameTimeUtil.GetUnixTime(), false);
            });

            // After 20 s only three customers, configs 1 to 3, are in the shop with two of them
            // waiting. Their orders are recorded as sequence orders 100001 and 100002 and loop
            // order 200002.
            ShopFixture.RunSeconds(20f);
            List<PurchaseNPC> customers = Customers();
            Assert.Equal(new[] { 1, 2, 3 }, customers.ConvertAll(c => c.cfgId).ToArray());
            Assert.Equal(2, Module<NPCModule>().GetWaitingNPCCount());
            Assert.Equal(new List<int> { 100001, 100002 }, PPE.GetIntList("UsedSequenceOrder"));
            Assert.Equal(new List<int> { 200002 }, PPE.GetIntList("UsedLoopOrderList"));

            foreach (PurchaseNPC c in customers)
                CallToCounter(c);
            Assert.Equal(new[] { 0, 1, 2 }, customers.ConvertAll(c => c.NpcData<PurchaseNPCData>().TargetCounterPosIndex).ToArray());
            Assert.Equal(3, Customers().Count);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void AtTheCounterOnlyTheRequestedGoodsAreSoldAndAHeadTapGivesAHint()
        {
            Open(0, 101, 102);
            Assert.True(ShopFixture.RunUntil(() => Find<PurchaseNPC>() != null));
            PurchaseNPC amy = Find<PurchaseNPC>();
            CallToCounter(amy);
            int wanted = amy.NpcData<PurchaseNPCData>().ItemId;

            // Taps the goods not asked for, 102 when 101 is wanted and 101 otherwise; no Cash
            // appears and the customer stays in CheckOutState after 2 s.
            TapAt(Module<MerchandiseModule>().GetMerchandiseInst(wanted == 101 ? 102 : 101).transform.position);
            ShopFixture.RunSeconds(2f);
            Assert.Null(Find<Cash>());
            Assert.Equal("CheckOutState", State(amy));

            // Tapping the head at the counter shows the hint in the top tip and counts one head
            // click in the customer's BI data.
            amy.UIRoot.uiNPCHeadItem.OnClick();
            ShopFixture.Run(2);
            Assert.Equal("Tap the goods on the rack to sell them.", TopTipText());
            Assert.Equal(1, amy.NpcData().biData.headClickTimes);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void ACustomerNotCalledWithinItsPatrolTimeLeavesUnservedWithItsQuitLine()
        {
            Open(0, 101);
            Assert.True(ShopFixture.RunUntil(() => Find<PurchaseNPC>() != null));
            PurchaseNPC amy = Find<PurchaseNPC>();
            // At 59 s the customer is still patrolling; within the next 60 frames it leaves,
            // showing its quit line, and is removed from the saved NPCInScene list.
            ShopFixture.RunSeconds(59f);
            Assert.Equal("EnterAndPatrolState", State(amy));

            Assert.True(ShopFixture.RunUntil(() => State(amy) == "ParamLeaveState", 60));
            Assert.True(ShopFixture.RunUntil(() => amy.UIRoot.uiNPCDialogue.gameObject.activeSelf, 60));
            Assert.Equal("Never mind, I'm off.", amy.UIRoot.uiNPCDialogue.dialogueText.text);
            Assert.True(ShopFixture.RunUntil(() => !amy, 600));
            Assert.Null(Find<Cash>());
            Assert.Empty((List<SceneNPCInfo>)PPE.GetObject("NPCInScene"));
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void CustomersInTheShopComeBackAfterARestartAndOrdersNoLongerInTheConfigAreDropped()
        {
            Open(0, new[] { 101 }, () =>
            {
                SaveNoQueue();
                // Two saved scene customers: order 100001 for config 1 and order 999999, which the
                // test title marks as no longer in the config.
                PPE.SetObject("NPCInScene", new List<SceneNPCInfo> { new SceneNPCInfo(100001, "amy"), new SceneNPCInfo(999999, "gone") }, false);
            });

            // Checked right after Open with no frame run, so the restored customer already exists
            // when Open returns. It must lie inside the NPC move area, and the saved list keeps
            // only its entry, with the same uid.
            PurchaseNPC amy = Assert.Single(Customers());
            Assert.Equal(1, amy.cfgId);
            Rect area = Module<NPCModule>().NpcMoveArea;
            Assert.InRange(amy.transform.position.x, area.xMin, area.xMax);
            SceneNPCInfo saved = Assert.Single((List<SceneNPCInfo>)PPE.GetObject("NPCInScene"));
            Assert.Equal(100001, saved.orderId);
            Assert.Equal(amy.uid, saved.uid);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void NoCustomerComesUntilTheFirstGoodsAreBought()
        {
            // No items and one queued customer: for 8 s nobody comes and NORMAL_NPC stays locked.
            // Buying 101 unlocks it, and within 600 frames a customer asking for 101 arrives.
            Open(10, new int[0], () => PPE.SetInt("NormalNPCQueueCount", 1, false));
            ShopFixture.RunSeconds(8f);
            Assert.Empty(Customers());
            Assert.False(Module<SystemUnlockModule>().IsSystemUnlock(SystemType.NORMAL_NPC));

            Assert.True(Module<MerchandiseModule>().BuyItem(101));
            Assert.True(ShopFixture.RunUntil(() => Find<PurchaseNPC>() != null, 600));
            Assert.True(Module<SystemUnlockModule>().IsSystemUnlock(SystemType.NORMAL_NPC));
            Assert.Equal(101, Find<PurchaseNPC>().NpcData<PurchaseNPCData>().ItemId);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void WhileTheWealthyCustomerBuysAWaitingCustomerHidesItsRequest()
        {
            Open(0, new[] { 101, 102 }, () =>
            {
                PPE.SetInt("NormalNPCQueueCount", 1, false);
                PPE.SetLong("LastGenQueueCountTime", GameTimeUtil.GetUnixTime(), false);
                // One queued normal customer plus a wealthy customer due now, so both appear
                // within 600 frames.
                PPE.SetObject("SpecialNPCInfo", new SpecialNPCInfo { curIndex = 1, nextGenCountdown = 0, unlockItemId = 102 }, false);
            });
            Assert.True(ShopFixture.RunUntil(() => Find<PurchaseNPC>() != null && Find<RichManNPC>() != null, 600));
            PurchaseNPC amy = Find<PurchaseNPC>();
            RichManNPC rich = Find<RichManNPC>();
            CallToCounter(amy);
            CallToCounter(rich);

            // With the wealthy customer at the counter, the waiting customer's head is hidden and
            // tapping her goods sells nothing for 1.5 s. Once he leaves, her head and wait mark
            // show again.
            Assert.False(amy.UIRoot.uiNPCHeadItem.gameObject.activeSelf);
            TapAt(Module<MerchandiseModule>().GetMerchandiseInst(amy.NpcData<PurchaseNPCData>().ItemId).transform.position);
            ShopFixture.RunSeconds(1.5f);
            Assert.Equal("CheckOutState", State(amy));

            Assert.True(ShopFixture.RunUntil(() => State(rich) == "CommonLeaveState", 900));
            Assert.True(amy.UIRoot.uiNPCHeadItem.gameObject.activeSelf);
            Assert.True(amy.UIRoot.uiNPCHeadItem.waitMark.activeSelf);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void AWealthyCustomerStillInTheShopWhenTheGameClosedIsSkippedAtTheNextStart()
        {
            Open(0, new[] { 101, 102 }, () =>
            {
                SaveNoQueue();
                // lastEnterTime 200 later than lastLeaveTime 100 records a visit with no leave. At
                // start the index moves to 2, lastLeaveTime becomes 200, and no wealthy customer
                // appears in 6 s.
                PPE.SetObject("SpecialNPCInfo", new SpecialNPCInfo { curIndex = 1, unlockItemId = 102, lastEnterTime = 200, lastLeaveTime = 100 }, false);
            });
            ShopFixture.RunSeconds(6f);

            var special = (SpecialNPCInfo)PPE.GetObject("SpecialNPCInfo");
            Assert.Equal(2, special.curIndex);
            Assert.Equal(200, special.lastLeaveTime);
            Assert.Null(Find<RichManNPC>());
            Assert.Empty(ShopFixture.Errors);
        }
}
}
