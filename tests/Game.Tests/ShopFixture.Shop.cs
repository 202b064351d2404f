using System.Collections.Generic;
using Ohayoo.Merge.Tutorial.Data;
using Ohayoo.RDCenter.uGUI;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using ZalvaNor.Game;
using static StartContent;
using ZBS;

namespace Game.Tests
{
    /// <summary>
    /// Content of the shop, its customers and its money: the customer prefabs, the cash,
    /// the goods and decorations to buy, the litter, the effects and atlases these load, and the panels
    /// of the rack, the goods, the decorations and the idle income. Also a saved game to start from.
    /// </summary>
    public static partial class ShopFixture
    {
        public const string CashAddress = "Assets/ABAsset/MainScene/Prefab/Cash.prefab";

        /// <summary>Prefab names of the customers (NPCConfig Path "ABAsset/MainScene/NPC/&lt;Name&gt;.prefab").</summary>
        public static readonly string[] CustomerNames =
        {
            "Amy", "Ben", "Cleo", "Dora", "Eli", "Finn", "Gina", "Goose", "RichMan", "Tess", "Gus",
        };

        /// <summary>Every tutorial name, fixed and NPC ones: a save with these done starts no tutorial.</summary>
        public static readonly string[] AllTutorials =
        {
            "tutorial_StartGame", "tutorial_LoadItem", "tutorial_BuyItem", "tutorial_Decorate",
            "tutorial_Drainage1", "tutorial_Drainage2", "tutorial_Talk", "tutorial_Game", "tutorial_Goose",
            "tutorial_Rich", "tutorial_DoubleCash", "tutorial_LittleGame",
        };

        /// <summary>Litter of InitialGarbageCfg.asset: two pieces worth 3 and 7 gold.</summary>
        public static readonly GarbageData[] Litter =
        {
            new GarbageData { posX = -2f, posY = -4f, reward = 3, icon = "garbage_paper", guid = "litter-1" },
            new GarbageData { posX = 2.5f, posY = -6f, reward = 7, icon = "garbage_can", guid = "litter-2" },
        };

        /// <summary>Everything of this file: StartShop(ShopFixture.ShopContent).</summary>
        public static void ShopContent()
        {
            RegisterNPCPrefabs();
            RegisterCashPrefab();
            RegisterGoods();
            RegisterDecorations();
            RegisterLitter();
            RegisterShopAssets();
            RegisterShopPanels();
        }

        // ---- a saved game ----

        /// <summary>
        /// A saved game in PlayerPrefs, written after NewEngine and before the shop opens: every tutorial
        /// done, the given gold, the given goods bought (each unlocking the next, as buying does).
        /// </summary>
        public static void SaveGame(int gold, params int[] boughtItems)
        {
            SaveTutorialsDoneBut(null);

            var bought = new List<int>(boughtItems);
            var unlocked = new List<int> { 101 };
            foreach (int id in boughtItems)
            {
                if (!unlocked.Contains(id)) unlocked.Add(id);
                if (id < 103 && !unlocked.Contains(id + 1)) unlocked.Add(id + 1);
            }
            PPE.SetIntList("UnlockItemId", unlocked, false);
            PPE.SetIntList("MerchandiseBuyItemId", bought, false);
            PPE.SetInt("BalanceModule_eCT_Gold", gold, false);
            PPE.Save();
        }

        /// <summary>Saved decoration states (the others start from config as in a new game).</summary>
        public static void SaveDecorations(params (int id, DecorationsModule.DecorationState state, bool inUse)[] decorations)
        {
            var map = new Dictionary<int, DecorationsModule.DecorationData>();
            foreach (var d in decorations)
                map[d.id] = new DecorationsModule.DecorationData { id = d.id, decorationState = d.state, inUse = d.inUse };
            PPE.SetObject("decoration", map);
        }

        /// <summary>Every tutorial done but the given one (null: all done).</summary>
        public static void SaveTutorialsDoneBut(string unfinished)
        {
            var tutorials = new TutorialProgressListData();
            foreach (string name in AllTutorials)
                if (name != unfinished)
                    tutorials.FinishTutorial(name);
            PPE.SetObject("TutorialModle_Data", tutorials);
        }

        // ---- customers ----

        /// <summary>
        /// The prefabs of every NPC but the shopkeeper at their config Path: NPCBody (layer "NPC", animator
        /// with body sprites, collider, "UIRoot" with UINPC and head item). NPCModule adds the NPC script.
        /// </summary>
        public static void RegisterNPCPrefabs()
        {
            foreach (string name in CustomerNames)
                Register(NPCPrefabAddress(name), NPCBody(name));
        }

        public static string NPCPrefabAddress(string name)
        {
            return "Assets/ABAsset/MainScene/NPC/" + name + ".prefab";
        }

        // ---- money ----

        /// <summary>A banknote: Cash with its sprite and a collider for CashTap's overlap query (layer Default).</summary>
        public static void RegisterCashPrefab()
        {
            GameObject go = Prefab("Cash");
            go.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            go.AddComponent<Cash>();
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.3f);
            go.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "cash" };
            Register(CashAddress, go);
        }

        // ---- goods ----

        /// <summary>The goods on the rack (Item ShowPic15, layer "Merchandise") and the "+" hint (AddLead Prefab).</summary>
        public static void RegisterGoods()
        {
            Register(AssetAddress("ABAsset/MainScene/Merchandise/Lemonade.prefab"), GoodsPrefab("Lemonade", -3.5f));
            Register(AssetAddress("ABAsset/MainScene/Merchandise/Cookies.prefab"), GoodsPrefab("Cookies", -2.5f));
            Register(AssetAddress("ABAsset/MainScene/Merchandise/Juice.prefab"), GoodsPrefab("Juice", -1.5f));

            GameObject add = Prefab("MerchandiseAdd");
            add.layer = LayerMask.NameToLayer("Merchandise");
            add.transform.localPosition = new Vector3(-0.5f, 4f, -1f);
            add.AddComponent<SpriteRenderer>();
            add.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
            add.AddComponent<MerchandiseAdd>();
            Register(AssetAddress("ABAsset/MainScene/Merchandise/MerchandiseAdd.prefab"), add);
        }

        static GameObject GoodsPrefab(string name, float x)
        {
            GameObject go = Prefab(name);
            go.layer = LayerMask.NameToLayer("Merchandise");
            go.transform.localPosition = new Vector3(x, 4f, -1f);
            SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
            sr.size = new Vector2(0.8f, 0.8f);
            sr.sprite = new Sprite { name = name, uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 1f) } };
            return go;
        }

        // ---- decorations ----

        /// <summary>The decorations to buy: the ledger (HangUpDecoration with its tip and text) and the two walls.</summary>
        public static void RegisterDecorations()
        {
            GameObject ledger = DecorationPrefab("Ledger", new Vector3(3f, 2f, 0f), new Vector2(1f, 1f));
            HangUpDecoration hangUp = ledger.AddComponent<HangUpDecoration>();
            hangUp.animator = ledger.AddComponent<Animator>();
            hangUp.tip = Child(ledger, "Tip");
            hangUp.tMP_Text = UIChild(hangUp.tip, "Text").AddComponent<TextMeshProUGUI>();
            Register(AssetAddress("ABAsset/MainScene/Decoration/Ledger.prefab"), ledger);

            Register(AssetAddress("ABAsset/MainScene/Decoration/WallStriped.prefab"), DecorationPrefab("WallStriped", new Vector3(0f, 6f, 0f), new Vector2(9f, 4f)));
            Register(AssetAddress("ABAsset/MainScene/Decoration/WallBrick.prefab"), DecorationPrefab("WallBrick", new Vector3(0f, 6f, 0f), new Vector2(9f, 4f)));
        }

        // ---- litter ----

        /// <summary>InitialGarbageCfg.asset (Litter), the litter atlas and the sweeping effect with its GarbageCleaner.</summary>
        public static void RegisterLitter()
        {
            InitialGarbageCfg cfg = new InitialGarbageCfg();
            cfg.garbageData = new List<GarbageData>(Litter);
            EngineHost.Register("Assets/ABAsset/ConfigData/InitialGarbageCfg.asset", cfg);
            EngineHost.Register("Assets/ABAsset/Art/Atlas/Garbage.spriteatlas", new SpriteAtlas());

            GameObject fx = Prefab("FX_ui_saozhou");
            Child(fx, "Broom").AddComponent<GarbageCleaner>();
            Register(AssetAddress("ABAsset/MainScene/Fx/FX_ui_saozhou.prefab"), fx);
        }

        // ---- effects and atlases ----

        /// <summary>The star and click effects, the buy animation, the highlight shader and the atlases of icons.</summary>
        public static void RegisterShopAssets()
        {
            Register(AssetAddress("MainScene/Fx/FX_ty_cityglow.prefab"), Prefab("FX_ty_cityglow"));
            Register(AssetAddress("Art/Effect/FX_ty_dianji.prefab"), Prefab("FX_ty_dianji"));
            EngineHost.Register(AssetAddress("Anim/city_wujian.controller"), new RuntimeAnimatorController());
            EngineHost.Register(AssetAddress("Shader/ItemSelected.shader"), new Shader());
            foreach (string atlas in new[]
            {
                "ABAsset/Art/Atlas/Item.spriteatlas", "ABAsset/UI/Atlas/ChatPanel.spriteatlas",
                "ABAsset/UI/Atlas/Item/ItemSmall.spriteatlas", "ABAsset/UI/Atlas/Item/ItemBig.spriteatlas",
                "ABAsset/UI/Atlas/Decoration/DecorationSmall.spriteatlas", "ABAsset/UI/Atlas/Decoration/DecorationBig.spriteatlas",
                "ABAsset/UI/Atlas/Head.spriteatlas",
            })
                EngineHost.Register(AssetAddress(atlas), new SpriteAtlas());
        }

        // ---- panels ----

        public static void RegisterShopPanels()
        {
            Register(PanelAddress("RackPanel"), RackPanelPrefab());
            Register(PanelAddress("RackItemPanel"), RackItemPanelPrefab());
            Register(PanelAddress("DecorationItemShow"), DecorationShowPrefab());
            Register(PanelAddress("HangUpPanel"), HangUpPanelPrefab());
            Register(PanelAddress("DialoguePanel"), DialoguePanelPrefab());
            Register(PanelAddress("TopTip"), TopTipPrefab());
            Register(PanelAddress("GoToDecorationPanel"), GoToDecorationPanelPrefab());
        }

        /// <summary>
        /// RackPanel: the tab buttons and backgrounds, tab 0 (group1) the DecorationPanel with its group and
        /// item templates, tab 1 (group2) the goods list with its cell template and the unlock popup.
        /// </summary>
        public static GameObject RackPanelPrefab()
        {
            GameObject go = UIPrefab("RackPanel");
            RackPanel panel = go.AddComponent<RackPanel>();
            panel.tap1 = UIChild(go, "Tab1").AddComponent<Button>();
            panel.tap2 = UIChild(go, "Tab2").AddComponent<Button>();
            panel.group1 = UIChild(go, "Group1");
            panel.group1Bg0 = UIChild(go, "Group1Bg0");
            panel.group1Bg1 = UIChild(go, "Group1Bg1");
            panel.group2 = UIChild(go, "Group2");
            panel.group2Bg0 = UIChild(go, "Group2Bg0");
            panel.group2Bg1 = UIChild(go, "Group2Bg1");
            panel.RightArrow = UIChild(panel.group2, "RightArrow");

            panel.decorationPanel = DecorationListInto(panel.group1);

            panel.locationScroll = ScrollInto(panel.group2, "GoodsScroll", out RectTransform content);
            GameObject cell = UIChild(content.gameObject, "RackCell");
            RackCell rackCell = cell.AddComponent<RackCell>();
            rackCell.Lock = UIChild(cell, "Lock");
            rackCell.Unlocked = UIChild(cell, "Unlocked");
            rackCell.UnlockIcon = UIChild(cell, "Bought");
            rackCell.Icon = UIChild(cell, "Icon").AddComponent<Image>();
            rackCell.Name = UIChild(cell, "Name").AddComponent<Text>();
            rackCell.Price = UIChild(rackCell.Unlocked, "Price").AddComponent<TextMeshProUGUI>();
            rackCell.silhouette = new Material((Shader)null);
            rackCell.silhouetteColor = new Color(0f, 0f, 0f, 1f);
            cell.SetActive(false);
            panel.RackCellTemplate = rackCell;

            GameObject unlock = UIChild(panel.group2, "UnlockPanel");
            RackUnlockPanel unlockPanel = unlock.AddComponent<RackUnlockPanel>();
            unlockPanel.Name = UIChild(unlock, "Name").AddComponent<Text>();
            unlockPanel.Desc = UIChild(unlock, "Desc").AddComponent<Text>();
            unlockPanel.Icon = UIChild(unlock, "Icon").AddComponent<Image>();
            unlockPanel.Price = UIChild(unlock, "Price").AddComponent<Text>();
            unlockPanel.FireIcons = new[] { UIChild(unlock, "Fire1"), UIChild(unlock, "Fire2"), UIChild(unlock, "Fire3") };
            unlock.SetActive(false);
            panel.UnlockPanel = unlockPanel;
            return go;
        }

        /// <summary>The decoration list of the rack panel's tab 0: a CustomScrollRect with the group and item templates.</summary>
        static DecorationPanel DecorationListInto(GameObject parent)
        {
            GameObject go = UIChild(parent, "DecorationPanel");
            CustomScrollRect scroll = go.AddComponent<CustomScrollRect>();
            scroll.content = (RectTransform)UIChild(go, "Content").transform;
            DecorationPanel list = go.AddComponent<DecorationPanel>();
            list.groupParent = scroll.content;
            LocationScrollRect location = go.AddComponent<LocationScrollRect>();
            location.worldMap = scroll;
            list.locationScrollRect = location;

            GameObject groupGo = UIChild(scroll.content.gameObject, "DecorationGroup");
            DecorationGroup group = groupGo.AddComponent<DecorationGroup>();
            group.titleName = UIChild(groupGo, "Title").AddComponent<Text>();
            group.locationScrollRect = ScrollInto(groupGo, "Items", out RectTransform items);
            group.itemParent = items;

            GameObject itemGo = UIChild(items.gameObject, "DecorationItem");
            DecorationItem item = itemGo.AddComponent<DecorationItem>();
            item.Name = UIChild(itemGo, "Name").AddComponent<Text>();
            item.StateBuy = UIChild(itemGo, "Bought").AddComponent<Image>();
            item.StateUse = UIChild(itemGo, "InUse").AddComponent<Image>();
            item.Bg = itemGo.AddComponent<Image>();
            item.ItemIcon = UIChild(itemGo, "Icon").AddComponent<Image>();
            item.Mask = UIChild(itemGo, "Mask");
            item.tMP_Text = UIChild(itemGo, "Price").AddComponent<TextMeshProUGUI>();
            item.handle = UIChild(itemGo, "Handle");
            item.lockM = new Material((Shader)null);
            item.bg1 = new Sprite { name = "bg1" };
            item.bg2 = new Sprite { name = "bg2" };
            item.silhouette = new Color(0f, 0f, 0f, 1f);
            itemGo.SetActive(false);
            group.decorationItem = item;

            groupGo.SetActive(false);
            list.decorationGroup = group;
            return list;
        }

        /// <summary>A LocationScrollRect over a ScrollRect whose content is returned.</summary>
        static LocationScrollRect ScrollInto(GameObject parent, string name, out RectTransform content)
        {
            GameObject go = UIChild(parent, name);
            ScrollRect scroll = go.AddComponent<ScrollRect>();
            content = (RectTransform)UIChild(go, "Content").transform;
            scroll.content = content;
            LocationScrollRect location = go.AddComponent<LocationScrollRect>();
            location.worldMap = scroll;
            return location;
        }

        /// <summary>An attribute row template (ItemAttribute with its text), inactive.</summary>
        static ItemAttribute AttributeTemplate(GameObject parent)
        {
            GameObject go = UIChild(parent, "Attribute");
            ItemAttribute attribute = go.AddComponent<ItemAttribute>();
            attribute.text = go.AddComponent<Text>();
            go.SetActive(false);
            return attribute;
        }

        /// <summary>RackItemPanel: name, description, icon, requirement and bonus rows, price, buy button, "bought" mark.</summary>
        public static GameObject RackItemPanelPrefab()
        {
            GameObject go = UIPrefab("RackItemPanel");
            RackItemPanel panel = go.AddComponent<RackItemPanel>();
            panel.itemName = UIChild(go, "Name").AddComponent<Text>();
            panel.itemDesc = UIChild(go, "Desc").AddComponent<Text>();
            panel.itemIcon = UIChild(go, "Icon").AddComponent<Image>();
            panel.rectParent = (RectTransform)UIChild(go, "Needs").transform;
            panel.addGroupParent = (RectTransform)UIChild(go, "Bonuses").transform;
            panel.inlineSprite = AttributeTemplate(go);
            panel.buyBtn = UIChild(go, "Buy").AddComponent<Button>();
            panel.buyText = UIChild(panel.buyBtn.gameObject, "Price").AddComponent<TextMeshProUGUI>();
            panel.differenceBuyText = UIChild(go, "Shortfall").AddComponent<TextMeshProUGUI>();
            panel.useInfo = UIChild(go, "Bought").AddComponent<Image>();
            return go;
        }

        /// <summary>DecorationItemShow (class DecorationShow): texts, icon, requirement and bonus groups, buy and use buttons.</summary>
        public static GameObject DecorationShowPrefab()
        {
            GameObject go = UIPrefab("DecorationItemShow");
            DecorationShow panel = go.AddComponent<DecorationShow>();
            panel.itemName = UIChild(go, "Name").AddComponent<Text>();
            panel.itemDesc = UIChild(go, "Desc").AddComponent<Text>();
            panel.itemicon = UIChild(go, "Icon").AddComponent<Image>();
            panel.parentGroup = (RectTransform)UIChild(go, "Groups").transform;
            panel.needGroup = (RectTransform)UIChild(panel.parentGroup.gameObject, "Needs").transform;
            panel.addtionGroup = (RectTransform)UIChild(panel.parentGroup.gameObject, "Bonuses").transform;
            panel.inlineSprite = AttributeTemplate(go);
            panel.buyButton = UIChild(go, "Buy").AddComponent<Button>();
            panel.buyText = UIChild(panel.buyButton.gameObject, "Price").AddComponent<TextMeshProUGUI>();
            panel.differenceBuyText = UIChild(go, "Shortfall").AddComponent<TextMeshProUGUI>();
            panel.useButton = UIChild(go, "Use").AddComponent<Button>();
            panel.useText = UIChild(panel.useButton.gameObject, "Text").AddComponent<Text>();
            panel.useInfo = UIChild(go, "InUse").AddComponent<Image>();
            panel.dontUseInfo = UIChild(go, "CannotUse");
            return go;
        }

        /// <summary>GoToDecorationPanel: the text naming the decoration needed and the button that goes to it.</summary>
        public static GameObject GoToDecorationPanelPrefab()
        {
            GameObject go = UIPrefab("GoToDecorationPanel");
            go.AddComponent<GoToDecorationPanel>().infoText = UIChild(go, "Info").AddComponent<Text>();
            UIChild(go, "Go").AddComponent<Button>();
            return go;
        }

        /// <summary>HangUpPanel: the amount and the two targets the gold flies from.</summary>
        public static GameObject HangUpPanelPrefab()
        {
            GameObject go = UIPrefab("HangUpPanel");
            HangUpPanel panel = go.AddComponent<HangUpPanel>();
            panel.count = UIChild(go, "Count").AddComponent<TextMeshProUGUI>();
            panel.targetRect = (RectTransform)UIChild(go, "Get").transform;
            panel.targetRectDouble = (RectTransform)UIChild(go, "GetDouble").transform;
            return go;
        }

        /// <summary>DialoguePanel of the item-get show: left and right line templates, the item's icon and name.</summary>
        public static GameObject DialoguePanelPrefab()
        {
            GameObject go = UIPrefab("DialoguePanel");
            DialoguePanel panel = go.AddComponent<DialoguePanel>();
            GameObject lines = UIChild(go, "Lines");
            panel.itemParent = lines.transform;
            panel.layoutGroup = lines.AddComponent<HorizontalLayoutGroup>();
            panel.leftItem = DialogueLine(go, "Left");
            panel.rightItem = DialogueLine(go, "Right");
            panel.itemIcon = UIChild(go, "ItemIcon").AddComponent<Image>();
            panel.itemName = UIChild(go, "ItemName").AddComponent<Text>();
            return go;
        }

        static DialogueItem DialogueLine(GameObject parent, string name)
        {
            GameObject go = UIChild(parent, name);
            DialogueItem item = go.AddComponent<DialogueItem>();
            item.headIcon = UIChild(go, "Head").AddComponent<Image>();
            item.dialogueText = UIChild(go, "Text").AddComponent<Text>();
            item.npcName = UIChild(go, "Name").AddComponent<Text>();
            go.SetActive(false);
            return item;
        }

        /// <summary>TopTip: the system tip text.</summary>
        public static GameObject TopTipPrefab()
        {
            GameObject go = UIPrefab("TopTip");
            go.AddComponent<TopTipPanel>().tipText = UIChild(go, "Text").AddComponent<Text>();
            return go;
        }
    }
}
