/*
 * Drives the shop through whole-app tests. Each test opens a saved game in a new engine, acts only
 * as a player would, and reads back money, saved PlayerPrefs entries, NPC state names and open
 * windows. Taps are turned into screen points for EasyTouch, panel buttons are called on views
 * found through UIRoot, and time moves only through ShopFixture frames. ShopSteps holds the steps
 * the tests share. Order matters: save entries go after NewEngine and before OpenShop, and each
 * act is followed by enough frames for panels to open or close before they are read.
 */
using System.Collections.Generic;
using System.Globalization;
using HedgehogTeam.EasyTouch;
using Ohayoo.Merge.Tutorial;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalvaNor.Game;
using ZBS;
using static Game.Tests.ShopSteps;

namespace Game.Tests
{
    /// <summary>The steps of the shop tests: a saved game opened, a finger on the screen, what is shown.</summary>
    static class ShopSteps
    {
        /// <summary>
        /// Shorthand for a save with no extra entries; params lets callers list the bought items
        /// inline, as in Open(100, 101, 102).
        /// </summary>
        public static void Open(int gold, params int[] boughtItems)
        {
            Open(gold, boughtItems, null);
        }

        /// <summary>A saved game (SaveGame, then <paramref name="save"/>'s own entries) opened in a new engine.</summary>
        public static void Open(int gold, int[] boughtItems, System.Action save)
        {
            // The new engine comes first because NewEngine deletes the old data folder and points
            // PlayerPrefs at a new one, so anything saved before it would be lost.
            ShopFixture.NewEngine();
            // The callback runs after SaveGame, so its entries are written on top of the basic
            // save.
            ShopFixture.SaveGame(gold, boughtItems);
            save?.Invoke();
            // OpenShop rather than StartShop, since StartShop would call NewEngine again and drop
            // the entries just saved.
            ShopFixture.OpenShop(ShopFixture.ShopContent);
            // OpenShop returns as soon as OutsideShopModule exists; the extra frames let the scene
            // objects and first panels come up before a test reads them.
            ShopFixture.Run(10);
        }

        public static T Module<T>() where T : GameModuleBase
        {
            // Looked up on the current Game at each call, so it still finds the module after a
            // Restart builds a new Game.
            return ShopFixture.Game.GetModule<T>();
        }

        /// <summary>A finger on the screen over a world point: EasyTouch picks what lies there.</summary>
        public static void TapAt(Vector3 world)
        {
            // The world point goes through the game's main camera; only x and y are passed on,
            // because EasyTouch takes a 2D screen point.
            Vector3 screen = ShopFixture.Game.MainCamera.WorldToScreenPoint(world);
            EasyTouch.RaiseTap(new Vector2(screen.x, screen.y));
            // One frame so the tap's handlers have run before the caller checks anything.
            ShopFixture.Run(1);
        }

        public static T Find<T>() where T : Object
        {
            // Object here is UnityEngine.Object. The result is null when no active object of the
            // type exists, so tests wait or assert before using it.
            return (T)Object.FindObjectOfType(typeof(T));
        }

        public static UIWindow Window(string key, string layer = "Normal")
        {
            // Windows live in named layers: most panels in "Normal", while the HUD's BalancePanel
            // and the TopTip are in "Top". The tests rely on a null result for a window that is
            // not open.
            return UIRoot.Instance.GetUIWindowInLayer(key, -1, layer);
        }

        public static T View<T>(string key) where T : UIViewBase
        {
            UIWindow window = Window(key);
            // The as-cast gives null both when the window is not open and when its view is of
            // another type.
            return window != null ? window.viewBehaviour as T : null;
        }

        public static string TopTipText()
        {
            // A top tip's message is read from the window's user data string, not from a label.
            return Window("TopTip", "Top").GetUserData().userString;
        }

        /// <summary>
        /// The running fixed tutorial's first line clicked away, then a tap on the rack that its next step
        /// lifts over the mask (tutorial_LoadItem and tutorial_Decorate open the rack panel so).
        /// </summary>
        public static void TapTheLiftedRack()
        {
            ClickTheTutorialLine();
            TutorialView view = Module<TutorialModule>()._tutorialView;
            // The wait is for the step after the clicked line, the one that lifts the rack. It
            // needs both EnableClick and onSecene, and fails the test if they don't hold within
            // 600 frames.
            Assert.True(ShopFixture.RunUntil(() => view.EnableClick && view.StepData.onSecene));
            ShopFixture.Run(2);
            // The tap goes to the Rack's own position, which the step has made tappable over the
            // mask.
            TapAt(Find<Rack>().transform.position);
            // Ten frames for the rack panel to open before callers read it.
            ShopFixture.Run(10);
        }

        /// <summary>A click on the running tutorial's line once the step takes clicks; frames until the next step loads.</summary>
        public static void ClickTheTutorialLine()
        {
            TutorialView view = Module<TutorialModule>()._tutorialView;
            // The default limit is 600 frames, 20 seconds at the fixture's 1/30 s frame.
            Assert.True(ShopFixture.RunUntil(() => view.EnableClick));
            // Called directly on the view, the way the dialog's click would call it.
            view.OnDialogNextClick();
            // Three frames for the next step to load, so a following call sees the new step.
            ShopFixture.Run(3);
        }

        /// <summary>
        /// Reads the live balance. AllGold can differ: it reads 13 while Gold reads 23 in the cash
        /// test.
        /// </summary>
        public static int Gold => Module<BalanceModule>().GetCurrency(BalanceModule.ECurrencyType.eCT_Gold);

        public static string State(NPCBase npc)
        {
            // Tests compare this name with strings such as "Seat" or "MoveToSeat".
            return npc.stateMachine.currentState.name;
        }
    }

    /// <summary>
    /// The shop root, cash, litter, goods, decorations, idle income, the
    /// shopkeeper: each through Game with its modules, frames, taps through EasyTouch and panels
    /// through OhayooUGUI, from a saved game.
    /// </summary>
    public class ShopTests
    {
        [Fact]
        public void TheShopRootStartsItsModulesOpensTheHudAndRoutesTapsByLayer()
        {
            // The save: no gold, item 101 bought, and one 5-gold note lying at (0.5, 2, 0).
            Open(0, new[] { 101 }, () =>
            {
                PPE.SetObject("BalanceModule_Cash", new List<CashData>
                {
                    new CashData { type = BalanceModule.ECurrencyType.eCT_Gold, amount = 5, pos = new Vector3(0.5f, 2f, 0f) },
                });
            });

            // The HUD opened at start: MainPanel in the Normal layer and BalancePanel in Top.
            Assert.IsType<MainPanel>(Window("MainPanel").viewBehaviour);
            Assert.IsType<BalancePanel>(Window("BalancePanel", "Top").viewBehaviour);
            // Updated: NPCModule saw the first goods bought and opened the customers.
            Assert.True(Module<SystemUnlockModule>().IsSystemUnlock(SystemType.NORMAL_NPC));
            // The counter desk (class 3) bounds the area customers walk in: up to its sprite's bottom.
            Assert.NotNull(Module<DecorationsModule>().GetCounterDesk());
            // Checked to three decimal places.
            Assert.Equal(0.75f, Module<NPCModule>().NpcMoveArea.yMax, 3);

            // Decoration layer: the CashTap over the counter collects the note lying there.
            Cash note = Find<Cash>();
            TapAt(note.transform.position);
            // The tap collects the note, so gold goes from 0 to 5.
            Assert.Equal(5, Gold);
            // Unity's bool conversion reads a destroyed object as false even though the reference
            // itself is not null.
            Assert.False(note);

            // Merchandise layer: the "+" hint opens the next goods.
            MerchandiseAdd plus = Find<MerchandiseAdd>();
            TapAt(plus.transform.position);
            ShopFixture.Run(2);
            // The next goods' panel needs two frames to open; the name is shown between dashes.
            Assert.Equal("- Cookies -", ((RackItemPanel)Window("RackItemPanel").viewBehaviour).itemName.text);

            // Garbage layer: a piece of litter starts the broom.
            SceneGarbage litter = Find<SceneGarbage>();
            TapAt(litter.transform.position);
            ShopFixture.Run(2);
            // Tapping the litter sets isCleaning and creates a GarbageCleaner.
            Assert.True(litter.isCleaning);
            Assert.NotNull(Find<GarbageCleaner>());
            // Errors holds every error and exception logged since NewEngine, so any error during
            // the steps fails the test here.
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void GoodsBoughtFromTheRackAreCarriedInByTheShopkeeperWhoThenSitsDown()
        {
            // Every tutorial is saved as done except tutorial_LoadItem, which still runs and lifts
            // the rack.
            Open(100, new[] { 101 }, () => ShopFixture.SaveTutorialsDoneBut("tutorial_LoadItem"));
            ShopKeeperNPC keeper = Module<NPCModule>().ShopKeeper;
            // Where the keeper stands at the start; he must be back on this exact spot once he
            // sits.
            Vector3 seat = keeper.transform.position;

            TapTheLiftedRack();
            var rack = (RackPanel)Window("RackPanel").viewBehaviour;
            Assert.True(rack.group2.activeSelf);
            Assert.True(Module<SystemUnlockModule>().IsSystemUnlock(SystemType.RACK));
            // Only active cells are taken, so the list holds just the three goods shown, in panel
            // order.
            RackCell[] cells = rack.GetComponentsInChildren<RackCell>(false);
            Assert.Equal(new[] { "101", "102", "103" }, System.Array.ConvertAll(cells, c => c.name));
            // 101 is bought and shows its icon; 102 shows a price of 40; 103 is hidden as "???".
            Assert.True(cells[0].UnlockIcon.activeSelf);
            Assert.Contains("40", cells[1].Price.text);
            Assert.Equal("???", cells[2].Name.text);

            // Two frames after the click for the item panel to open.
            cells[1].OnItemClick();
            ShopFixture.Run(2);
            var item = (RackItemPanel)Window("RackItemPanel").viewBehaviour;
            Assert.True(item.buyBtn.gameObject.activeSelf);
            item.OnClickBuy();

            // 100 gold less the 40 price leaves 60.
            Assert.Equal(60, Gold);
            Assert.True(Module<MerchandiseModule>().IsItemBuy(102));
            // Buying 102 unlocks 103.
            Assert.True(Module<MerchandiseModule>().IsItemUnlock(103));
            Assert.Null(Window("RackItemPanel"));
            Assert.Null(Window("RackPanel"));
            // The purchase starts the item-get process: the HUD is hidden and the keeper goes to
            // the NewMerchandiseBuy state.
            Assert.True(Module<ItemGetProcessModule>().IsInProcess());
            Assert.True(Module<MainPanelUIModule>().hideState);
            Assert.Equal("NewMerchandiseBuy", State(keeper));
            // While the process runs, a tap on the rack opens no panel.
            TapAt(Find<Rack>().transform.position);
            Assert.Null(Window("RackPanel"));

            // Up to 300 frames, 10 seconds, for him to head back.
            Assert.True(ShopFixture.RunUntil(() => State(keeper) == "MoveToSeat", 300));
            // The bought goods are shown by the time he turns back to his seat.
            Assert.True(Module<MerchandiseModule>().GetMerchandiseInst(102).gameObject.activeSelf);
            Assert.True(ShopFixture.RunUntil(() => State(keeper) == "Seat", 300));
            Assert.Equal(seat, keeper.transform.position);
            Assert.True(ShopFixture.RunUntil(() => !Module<ItemGetProcessModule>().IsInProcess()));
            ShopFixture.Run(5);
            Assert.False(Module<MainPanelUIModule>().hideState);
            // The eCT_Dentiment balance reads 4 once the process is over.
            Assert.Equal(4, Module<BalanceModule>().GetCurrency(BalanceModule.ECurrencyType.eCT_Dentiment));
            // The saved list keeps the bought ids in the order they were bought.
            Assert.Equal(new List<int> { 101, 102 }, PPE.GetIntList("MerchandiseBuyItemId"));
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void TheOpenRackListShowsGoodsAsSoonAsTheyUnlock()
        {
            Open(100, new[] { 101 }, () => ShopFixture.SaveTutorialsDoneBut("tutorial_LoadItem"));
            TapTheLiftedRack();
            // The third active cell is 103, still hidden.
            RackCell juice = ((RackPanel)Window("RackPanel").viewBehaviour).GetComponentsInChildren<RackCell>(false)[2];
            Assert.Equal("???", juice.Name.text);

            // No frames run between the unlock and the check, so the open list must update its
            // cell at once.
            Module<MerchandiseModule>().UnlockItem(103);
            Assert.NotEqual("???", juice.Name.text);
        }

        static DecorationsModule.DecorationData Decoration(int id)
        {
            // Read live from the module, so state changes made by a purchase show straight away.
            return Module<DecorationsModule>().GetDecorationDataById(id);
        }

        /// <summary>A tap on the rack that tutorial_Decorate lifts, then the panel's decoration tab (its tab button) once the list is built.</summary>
        static void OpenDecorationList()
        {
            TapTheLiftedRack();
            ((RackPanel)Window("RackPanel").viewBehaviour).OpenGroup1();
            // OpenGroup1 switches the panel to its decoration tab; ten frames let the list build.
            ShopFixture.Run(10);
        }

        static DecorationItem ListItem(int id)
        {
            // List items are matched by a name ending in "_" and the id; null if none matches.
            return System.Array.Find(Object.FindObjectsOfType<DecorationItem>(), item => item.name.EndsWith("_" + id));
        }

        [Fact]
        public void ADecorationBoughtInTheRackPanelIsCarriedInUsedAndTalkedAbout()
        {
            // Only tutorial_Decorate is left to run, so the rack is lifted for it.
            Open(100, new[] { 101 }, () => ShopFixture.SaveTutorialsDoneBut("tutorial_Decorate"));
            ShopKeeperNPC keeper = Module<NPCModule>().ShopKeeper;
            // 203 is the wall in place at the start.
            SceneDecoration plainWall = Module<DecorationsModule>().GetSceneDecoration(203);
            Assert.NotNull(plainWall);

            OpenDecorationList();
            DecorationItem striped = ListItem(204);
            // 204 costs 50 and is not owned; 205 is still hidden.
            Assert.Contains("50", striped.tMP_Text.text);
            Assert.False(striped.StateBuy.gameObject.activeSelf);
            Assert.Equal("???", ListItem(205).Name.text);
            striped.OnSelectItem();
            ShopFixture.Run(2);
            var show = (DecorationShow)Window("DecorationItemShow").viewBehaviour;
            Assert.Equal("- Striped Wall -", show.itemName.text);
            Assert.True(show.buyButton.gameObject.activeSelf);
            show.OnClickBuy();

            // 100 less the 50 price leaves 50.
            Assert.Equal(50, Gold);
            Assert.Equal(DecorationsModule.DecorationState.HaveBuy, Decoration(204).decorationState);
            // Buying 204 unlocks 205.
            Assert.Equal(DecorationsModule.DecorationState.UnLock, Decoration(205).decorationState);
            Assert.Null(Window("DecorationItemShow"));
            Assert.Null(Window("RackPanel"));
            Assert.Equal("NewDecorationBuy", State(keeper));

            // Both the window and its view must exist; the second test uses Unity's bool
            // conversion on the component.
            Assert.True(ShopFixture.RunUntil(() => Window("DialoguePanel") != null && Window("DialoguePanel").viewBehaviour, 300));
            var dialogue = (DialoguePanel)Window("DialoguePanel").viewBehaviour;
            Assert.Equal("Stripes make the shop look bigger.", dialogue.itemParent.GetComponentInChildren<DialogueItem>(false).dialogueText.text);
            Assert.Equal("Striped Wall", dialogue.itemName.text);
            // The new wall is placed, the old wall's object is destroyed and 203 is no longer in
            // use.
            Assert.NotNull(Module<DecorationsModule>().GetSceneDecoration(204));
            Assert.False(plainWall);
            Assert.True(Decoration(204).inUse);
            Assert.False(Decoration(203).inUse);

            Assert.True(ShopFixture.RunUntil(() => State(keeper) == "Seat", 300));
            // The keeper sits while the process is still on; the process only ends after the
            // dialogue is moved on.
            Assert.True(Module<ItemGetProcessModule>().IsInProcess());
            dialogue.MoveNext();
            Assert.Null(Window("DialoguePanel"));
            Assert.True(ShopFixture.RunUntil(() => !Module<ItemGetProcessModule>().IsInProcess()));
            ShopFixture.Run(5);
            Assert.False(Module<MainPanelUIModule>().hideState);
            // The eCT_Dentiment balance reads 5 after this purchase.
            Assert.Equal(5, Module<BalanceModule>().GetCurrency(BalanceModule.ECurrencyType.eCT_Dentiment));
            // The saved "decoration" entry is a dictionary of data by id, and it already marks 204
            // in use.
            var saved = (Dictionary<int, DecorationsModule.DecorationData>)PPE.GetObject("decoration");
            Assert.True(saved[204].inUse);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void ABoughtDecorationIsSwitchedBackIntoUseFromTheList()
        {
            // No gold, so only use is possible. The third value marks the one in use: the scene
            // shows 205 and not 203.
            Open(0, new[] { 101 }, () =>
            {
                ShopFixture.SaveTutorialsDoneBut("tutorial_Decorate");
                ShopFixture.SaveDecorations(
                    (203, DecorationsModule.DecorationState.HaveBuy, false),
                    (204, DecorationsModule.DecorationState.HaveBuy, false),
                    (205, DecorationsModule.DecorationState.HaveBuy, true));
            });
            SceneDecoration brick = Module<DecorationsModule>().GetSceneDecoration(205);
            Assert.NotNull(brick);
            Assert.Null(Module<DecorationsModule>().GetSceneDecoration(203));

            OpenDecorationList();
            DecorationItem striped = ListItem(204);
            // StateBuy marks an owned item in the list.
            Assert.True(striped.StateBuy.gameObject.activeSelf);
            striped.OnSelectItem();
            ShopFixture.Run(2);
            var show = (DecorationShow)Window("DecorationItemShow").viewBehaviour;
            // For an owned decoration the buy button is hidden and the "Use" action is shown
            // instead.
            Assert.False(show.buyButton.gameObject.activeSelf);
            Assert.Equal("Use", show.useText.text);
            show.OnClickUse();
            ShopFixture.Run(3);

            Assert.Null(Window("DecorationItemShow"));
            Assert.Null(Window("RackPanel"));
            // Using 204 destroys the brick wall's object, and 205 is no longer in use.
            Assert.False(brick);
            Assert.NotNull(Module<DecorationsModule>().GetSceneDecoration(204));
            Assert.True(Decoration(204).inUse);
            Assert.False(Decoration(205).inUse);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void TheLedgerBoughtFromThePlusHintStartsIdleIncomeThatIsCollectedFromItsPanel()
        {
            // On a phone whose decimal mark is a comma, read afresh as by a new process.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so numbers in text must still parse under it.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // Disposed before Open so the constants are parsed again under de-DE rather than kept
            // from an earlier test.
            OConstTable.Dispose();
            Open(100, 101, 102);
            // The wait is for a customer to arrive, so the test can check it is hidden during the
            // purchase.
            Assert.True(ShopFixture.RunUntil(() => Find<PurchaseNPC>() != null));
            PurchaseNPC customer = Find<PurchaseNPC>();
            MerchandiseAdd plus = Find<MerchandiseAdd>();
            TapAt(plus.transform.position);
            ShopFixture.Run(2);
            var show = (DecorationShow)Window("DecorationItemShow").viewBehaviour;
            Assert.Equal("- Ledger -", show.itemName.text);
            show.OnClickBuy();
            // The ledger costs 30: 100 less 30 leaves 70.
            Assert.Equal(70, Gold);
            // The customer is hidden while the item-get process runs and shown again after it.
            Assert.False(customer.gameObject.activeSelf);

            Assert.True(ShopFixture.RunUntil(() => !Module<ItemGetProcessModule>().IsInProcess(), 300));
            ShopFixture.Run(5);
            Assert.True(customer.gameObject.activeSelf);
            var ledger = (HangUpDecoration)Module<DecorationsModule>().GetSceneDecoration(202);
            // Up to 60 frames, two seconds, for the first income to show.
            Assert.True(ShopFixture.RunUntil(() => ledger.tip.activeSelf, 60));
            Assert.Equal("Collect 50", ledger.tMP_Text.text);

            TapAt(ledger.transform.position);
            ShopFixture.Run(2);
            var panel = (HangUpPanel)Window("HangUpPanel").viewBehaviour;
            Assert.EndsWith("50", panel.count.text);
            panel.OnClickGetReward();
            ShopFixture.Run(2);

            // 70 plus the collected 50 makes 120.
            Assert.Equal(120, Gold);
            Assert.Null(Window("HangUpPanel"));
            Assert.False(ledger.tip.activeSelf);
            Assert.True(PPE.GetBool("HangUpModule_Open"));
            Assert.Equal(0, PPE.GetInt("HangUpModule_FirstTime"));
            Assert.Empty(ShopFixture.Errors);
            // Restores the culture for the tests that follow.
            CultureInfo.CurrentCulture = culture;
        }

        [Fact]
        public void GoodsThatNeedADecorationLeadThroughGoToDecorationPanelToItAndAreThenBought()
        {
            // 150 gold, the ledger owned and in use, and the eCT_Dentiment balance at 9.
            Open(150, new[] { 101, 102 }, () =>
            {
                ShopFixture.SaveDecorations((202, DecorationsModule.DecorationState.HaveBuy, true));
                PPE.SetInt("BalanceModule_eCT_Dentiment", 9, false);
            });
            TapAt(Find<MerchandiseAdd>().transform.position);
            ShopFixture.Run(2);
            var juice = (RackItemPanel)Window("RackItemPanel").viewBehaviour;
            Assert.Equal("- Juice -", juice.itemName.text);
            juice.OnClickBuy();
            ShopFixture.Run(2);
            // Juice needs the striped wall, so the buy is refused and GoToDecorationPanel opens.
            Assert.False(Module<MerchandiseModule>().IsItemBuy(103));
            var goTo = (GoToDecorationPanel)Window("GoToDecorationPanel").viewBehaviour;
            Assert.Equal("Buy Striped Wall first.", goTo.infoText.text);

            goTo.OnClickGo();
            // The Go button closes both panels and opens the rack on its decoration tab with 204
            // marked by its handle.
            ShopFixture.Run(20);
            Assert.Null(Window("RackItemPanel"));
            Assert.Null(Window("GoToDecorationPanel"));
            Assert.True(((RackPanel)Window("RackPanel").viewBehaviour).group1.activeSelf);
            Assert.True(ListItem(204).handle.activeSelf);
            ListItem(204).OnSelectItem();
            ShopFixture.Run(2);
            ((DecorationShow)Window("DecorationItemShow").viewBehaviour).OnClickBuy();
            // The wall is owned as soon as its buy is clicked.
            Assert.Equal(DecorationsModule.DecorationState.HaveBuy, Decoration(204).decorationState);

            Assert.True(ShopFixture.RunUntil(() => Window("DialoguePanel") != null && Window("DialoguePanel").viewBehaviour, 300));
            ((DialoguePanel)Window("DialoguePanel").viewBehaviour).MoveNext();
            Assert.True(ShopFixture.RunUntil(() => !Module<ItemGetProcessModule>().IsInProcess(), 300));
            ShopFixture.Run(5);
            TapAt(Find<MerchandiseAdd>().transform.position);
            ShopFixture.Run(2);
            juice = (RackItemPanel)Window("RackItemPanel").viewBehaviour;
            Assert.Equal("- Juice -", juice.itemName.text);
            juice.OnClickBuy();
            Assert.True(Module<MerchandiseModule>().IsItemBuy(103));
            // 150 gold pays exactly for the wall and the juice.
            Assert.Equal(0, Gold);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void CashLeftOnTheCounterIsCollectedWithOneTapAndTheGoldIsSaved()
        {
            // Two notes of 5 and 8 on top of 10 gold; the second has npcType 1 and npcId 9.
            Open(10, new[] { 101 }, () =>
            {
                PPE.SetObject("BalanceModule_Cash", new List<CashData>
                {
                    new CashData { type = BalanceModule.ECurrencyType.eCT_Gold, amount = 5, pos = new Vector3(0.3f, 2f, -0.5f), npcId = 1 },
                    new CashData { type = BalanceModule.ECurrencyType.eCT_Gold, amount = 8, pos = new Vector3(0.4f, 2.1f, -0.2f), npcType = 1, npcId = 9 },
                });
            });
            Cash[] notes = Object.FindObjectsOfType<Cash>();
            Assert.Equal(2, notes.Length);
            Text shown = Find<BalanceItem>().countText;
            Assert.Equal("10", shown.text);

            TapAt(notes[0].transform.position);
            // One tap collects both notes: 10 plus 5 plus 8 makes 23.
            Assert.Equal(23, Gold);
            // The balance label still shows 10 straight after the tap.
            Assert.Equal("10", shown.text);
            // Up to 60 frames for the label to catch up with the balance.
            Assert.True(ShopFixture.RunUntil(() => shown.text == "23", 60));
            // 13 is the two notes' 5 plus 8.
            Assert.Equal(13, Module<BalanceModule>().AllGold);
            Assert.All(notes, n => Assert.False(n));
            // The saved cash list is now empty, so no notes come back on reload.
            Assert.Empty((List<CashData>)PPE.GetObject("BalanceModule_Cash"));

            // Restart keeps the data folder, and OpenShop is used rather than StartShop so the
            // saved gold is read back.
            ShopFixture.Restart();
            ShopFixture.OpenShop(ShopFixture.ShopContent);
            ShopFixture.Run(10);
            Assert.Equal(23, Gold);
            Assert.Empty(Object.FindObjectsOfType<Cash>());
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void LitterIsSweptByATapPaysItsRewardAndStaysGoneAfterARestart()
        {
            Open(0);
            SceneGarbage[] litter = Object.FindObjectsOfType<SceneGarbage>();
            // The shop content lays out two pieces of litter.
            Assert.Equal(2, litter.Length);
            SceneGarbage paper = System.Array.Find(litter, g => g.Data.guid == "litter-1");
            Assert.Equal(new Vector3(-2f, -4f, 0f), paper.transform.position);

            TapAt(paper.transform.position);
            ShopFixture.Run(2);
            // A second tap on the same litter must not start another broom.
            TapAt(paper.transform.position);
            ShopFixture.Run(2);
            GarbageCleaner[] brooms = Object.FindObjectsOfType<GarbageCleaner>();
            Assert.Single(brooms);
            // No reward until the sweep takes effect.
            Assert.Equal(0, Gold);

            // The sweep's animation event.
            brooms[0].OnCleanTakeEffect();
            ShopFixture.Run(2);
            // The sweep pays 3 gold and removes the paper.
            Assert.Equal(3, Gold);
            Assert.False(paper);
            // The swept piece's guid is saved in the GarbageData set.
            Assert.Contains("litter-1", (HashSet<string>)PPE.GetObject("GarbageData"));
            // A floating word shows the reward.
            Assert.Contains(Object.FindObjectsOfType<FloatingWordItem>(), f => f.text.text.Contains("3"));

            ShopFixture.Restart();
            ShopFixture.OpenShop(ShopFixture.ShopContent);
            ShopFixture.Run(10);
            litter = Object.FindObjectsOfType<SceneGarbage>();
            // After the restart only the unswept piece is placed again.
            Assert.Equal("litter-2", Assert.Single(litter).Data.guid);
            Assert.Equal(3, Gold);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void TheShopkeeperWaitsOutsideUntilTheFirstTutorialEndsThenWalksInAndSits()
        {
            // No goods bought, and only tutorial_StartGame left to run.
            Open(0, new int[0], () => ShopFixture.SaveTutorialsDoneBut("tutorial_StartGame"));
            ShopKeeperNPC keeper = Module<NPCModule>().ShopKeeper;
            Assert.Equal("tutorial_StartGame", Module<TutorialModule>().CurrentTutorial);
            // At the start the keeper stands to the right of the customers' move area.
            Assert.True(keeper.transform.position.x > Module<NPCModule>().NpcMoveArea.xMax);

            // The tutorial's lines clicked through: its last step ends it.
            for (int line = 0; line < 3; line++)
                ClickTheTutorialLine();
            // The last click ends the tutorial and sends him into the shop.
            Assert.Equal("ShopKeeperEnterShop", State(keeper));
            Assert.True(ShopFixture.RunUntil(() => State(keeper) == "Seat", 300));
            // Seated on his original local position.
            Assert.Equal(keeper.origPos, keeper.transform.localPosition);
            Assert.Empty(ShopFixture.Errors);
        }

        static T OpenPanel<T>(string key, int id) where T : UIViewBase
        {
            // The panel reads userID to know which item to show; two frames let it open and read
            // the id before the view is returned.
            OhayooUGUI.GetOrOpenPanelUIWindow(key, "Normal").GetUserData().userID = id;
            ShopFixture.Run(2);
            return (T)Window(key).viewBehaviour;
        }

        [Fact]
        public void GoodsAreRefusedWithoutGoldReputationOrTheDecorationTheyNeed()
        {
            Open(30, 101);

            var cookies = OpenPanel<RackItemPanel>("RackItemPanel", 102);
            // Cookies cost 40: 40 less 30 gold is 10 short.
            Assert.Equal("10 gold short", cookies.differenceBuyText.text);
            cookies.OnClickBuy();
            Assert.Equal("Not enough gold.", TopTipText());
            Assert.False(Module<MerchandiseModule>().IsItemBuy(102));
            Assert.Equal(30, Gold);
            // Closed first so the next OpenPanel gets a new panel for the juice.
            cookies.CloseView();

            var juice = OpenPanel<RackItemPanel>("RackItemPanel", 103);
            // Juice lists two requirements, both shown as not met.
            Assert.Equal(new[] { ItemAttributeEnum.Notobtained, ItemAttributeEnum.Notobtained },
                System.Array.ConvertAll(juice.rectParent.GetComponentsInChildren<ItemAttribute>(false), a => a.state));
            juice.OnClickBuy();
            ShopFixture.Run(2);
            UIWindow goTo = Window("GoToDecorationPanel");
            // The redirect panel holds the decoration to buy and, in its user string, the panel it
            // came from.
            Assert.Equal(204, goTo.GetUserData().userID);
            Assert.Equal("RackItemPanel", goTo.GetUserData().userString);

            // Marked owned in memory only, so the next buy passes the decoration check and reaches
            // the next one.
            Module<DecorationsModule>().GetDecorationDataById(204).decorationState = DecorationsModule.DecorationState.HaveBuy;
            juice.OnClickBuy();
            // With the decoration marked owned, the buy is refused for reputation and no gold is
            // taken.
            Assert.Equal("Not enough reputation.", TopTipText());
            Assert.False(Module<MerchandiseModule>().IsItemBuy(103));
            Assert.Equal(30, Gold);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void DecorationsAreRefusedWithoutTheDecorationBeforeThemOrGold()
        {
            // The striped wall is owned but not in use, and there are 20 gold.
            Open(20, new[] { 101 }, () => ShopFixture.SaveDecorations((204, DecorationsModule.DecorationState.HaveBuy, false)));

            var brick = OpenPanel<DecorationShow>("DecorationItemShow", 205);
            // The brick wall needs the ledger, which is not owned.
            Assert.Contains(brick.needGroup.GetComponentsInChildren<ItemAttribute>(false), a => a.text.text == "Needs Ledger" && a.state == ItemAttributeEnum.Notobtained);
            brick.OnClickBuy();
            Assert.Equal("Buy Ledger first.", TopTipText());
            Assert.Equal(DecorationsModule.DecorationState.UnLock, Decoration(205).decorationState);
            brick.CloseView();

            var ledger = OpenPanel<DecorationShow>("DecorationItemShow", 202);
            // The ledger costs 30: 30 less 20 gold is 10 short.
            Assert.Equal("10 gold short", ledger.differenceBuyText.text);
            ledger.OnClickBuy();
            Assert.Equal("Not enough gold.", TopTipText());
            Assert.Equal(DecorationsModule.DecorationState.UnLock, Decoration(202).decorationState);
            // The module's own BuyDecoration also refuses 205.
            Assert.False(Module<DecorationsModule>().BuyDecoration(205));
            Assert.Equal(20, Gold);
            // No refused buy starts an item-get process.
            Assert.False(Module<ItemGetProcessModule>().IsInProcess());
            ShopFixture.Run(2);
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void IdleIncomeIsCappedNeedsAnAdToDoubleAndShowsNothingBelowItsThreshold()
        {
            // The ledger is in use, the income cap is 100 and the last collection was a day ago.
            Open(0, new[] { 101 }, () =>
            {
                ShopFixture.SaveDecorations((202, DecorationsModule.DecorationState.HaveBuy, true));
                PPE.SetInt("BalanceModule_eCT_OfflineUpperLimit", 100, false);
                PPE.SetBool("HangUpModule_Open", true, false);
                PPE.SetDateTime("HangUpModule_LastTime", System.DateTime.Now.AddDays(-1));
            });
            var ledger = (HangUpDecoration)Module<DecorationsModule>().GetSceneDecoration(202);
            Assert.True(ledger.tip.activeSelf);
            Assert.Equal("Collect 700", ledger.tMP_Text.text);

            TapAt(ledger.transform.position);
            ShopFixture.Run(2);
            var panel = (HangUpPanel)Window("HangUpPanel").viewBehaviour;
            // OpenShop was called without ads here, so the double reward gives nothing and the
            // panel stays open.
            panel.OnClickGetDoubleReward();
            ShopFixture.Run(5);
            Assert.Equal(0, Gold);
            Assert.Same(panel, Window("HangUpPanel").viewBehaviour);
            // The time scale is still 1 after the refused ad.
            Assert.Equal(1f, Time.timeScale);

            panel.OnClickGetReward();
            // The plain reward pays the 700 shown.
            Assert.Equal(700, Gold);
            TapAt(ledger.transform.position);
            ShopFixture.Run(2);
            // With nothing left, a tap on the ledger opens no panel and shows a tip instead.
            Assert.Null(Window("HangUpPanel"));
            Assert.Equal("Nothing to collect yet.", TopTipText());
            Assert.Empty(ShopFixture.Errors);
        }

        [Fact]
        public void TheIdleIncomeTipComesBackAfterAStoryChatThatEndsWhileItCloses()
        {
            StoryTests.SaveShop(101, 102);
            // 102 is saved as bought once.
            PPE.SetObject("MerchandiseBuyItemTimes", new Dictionary<int, int> { { 102, 1 } }, false);
            ShopFixture.SaveDecorations((202, DecorationsModule.DecorationState.HaveBuy, true));
            PPE.SetBool("HangUpModule_Open", true, false);
            PPE.SetDateTime("HangUpModule_LastTime", System.DateTime.Now.AddDays(-1));
            StoryTests.Open();
            var ledger = (HangUpDecoration)Module<DecorationsModule>().GetSceneDecoration(202);
            Assert.True(ledger.tip.activeSelf);

            // Finn's two lines clicked through before the tip's close (0.2 s) is over.
            Assert.True(ShopFixture.RunUntil(() => Find<OnlyChatNPC>() != null, 300));
            OnlyChatNPC finn = Find<OnlyChatNPC>();
            // The head item must be shown before it can be clicked.
            Assert.True(ShopFixture.RunUntil(() => finn.UIRoot.uiNPCHeadItem.gameObject.activeSelf, 300));
            finn.UIRoot.uiNPCHeadItem.OnClick();
            // Up to 600 frames for the walk to the chat.
            Assert.True(ShopFixture.RunUntil(() => State(finn) == "Chat", 600));
            ShopFixture.Run(3);
            var chat = View<ChatPanel>("ChatPanel");
            // One click per line, with no frames between, so the chat ends while the tip is still
            // closing.
            chat.OnButtonClick();
            chat.OnButtonClick();
            ShopFixture.Run(10);
            // The tip is back on after the chat ends.
            Assert.True(ledger.tip.activeSelf);
            Assert.Empty(ShopFixture.Errors);
        }
    }
}
