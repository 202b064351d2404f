/*
 * Tracks which shop items are unlocked and bought, charges gold for purchases, and builds the rack
 * objects and the hint object that points at the next thing to collect. Unlocked ids, bought ids,
 * per-item buy counts and a purchase counter are loaded from ZBS.PPE in Init and written back
 * whenever they change. Items form a sequence ordered by the table's Order field, and buying one
 * unlocks the next in that sequence. Inited then builds rack objects for every bought item.
 * Highlights on rack objects are reference-counted by NPC guid, so an item stays lit while any NPC
 * still points at it.
 */
using System.Collections.Generic;
using DG.Tweening;
using Ohayoo.RDCenter.Common.Runtime;
using UnityEngine;
using System;
using System.Linq;
using System.IO;
using UnityEngine.UI;
using ConfigToolGenerator;
using Game.Framework;
using Ohayoo.RDCenter.uGUI;

namespace ZalvaNor.Game
{
    /// <summary>
    /// Game module that Init and Inited drive in that order: Init loads saved state, and Inited
    /// needs that state to build the rack.
    /// </summary>
    public class MerchandiseModule : GameModuleBase
    {
        private List<int> m_unlockedItemId = new List<int>(); //已经解锁过的物品id
        private List<int> m_buyItemId = new List<int>(); // 已经购买过的物品id
        /// <summary>
        /// Spawned rack objects keyed by item id, holding only bought items and rebuilt as a whole
        /// by CreateAllMerchandise.
        /// </summary>
        private Dictionary<int, RackMerchandise> m_merchandiseInst = new Dictionary<int, RackMerchandise>();
        /// <summary>
        /// Loaded prefabs keyed by resolved path, so a rebuild can instantiate them synchronously
        /// instead of loading them again.
        /// </summary>
        private Dictionary<string, GameObject> m_merchandiseCache = new Dictionary<string, GameObject>();
        /// <summary>
        /// Per-item purchase counts, persisted as an object and kept apart from m_buyItemId, since
        /// BuyItem does not touch it.
        /// </summary>
        private Dictionary<int, int> m_buyItemTimes;
        /// <summary>
        /// Lazy copy of the item table made on first use, so later changes to the table's contents
        /// do not reach it.
        /// </summary>
        private Dictionary<int, Item> m_itemMapCache;
        /// <summary>
        /// Served-purchase-NPC count stored at the last purchase report, used as the baseline for
        /// the next "buypass" value.
        /// </summary>
        private int _preBuyPass;

        /// <summary>
        /// The single hint object on the rack; at most one exists, because every rebuild destroys
        /// the previous one first.
        /// </summary>
        private MerchandiseAdd m_merchandiseAddInst;
        /// <summary>
        /// AddLead rows sorted by Id, walked in that order to pick the first target that is not yet
        /// bought.
        /// </summary>
        List<AddLead> m_nextMerchandiseOrDecorationCashList = new List<AddLead>();
        bool m_bMerchandiseAddInstLoading;

        /// <summary>
        /// Multicast listeners told which item was clicked and which checkout stand index matches
        /// it.
        /// </summary>
        private Action<int, int> m_checkoutMerchandiseOnClick;

        /// <summary>
        /// Items currently lit, each with the set of NPC guids that keep it lit.
        /// </summary>
        private Dictionary<int, MerchandiseHighLight> m_highLightItems = new Dictionary<int, MerchandiseHighLight>();
        const string highLightPath = "Art/Effect/FX_ty_dianji.prefab";
        /// <summary>
        /// Effect prefab loaded on the first click and reused after that.
        /// </summary>
        GameObject m_highLightGo;

        public override void Init()
        {
            // Base setup runs before any state is read.
            base.Init();

            m_unlockedItemId = ZBS.PPE.GetIntList("UnlockItemId");
            m_buyItemId = ZBS.PPE.GetIntList("MerchandiseBuyItemId");
            // The "as" cast gives null both when nothing is saved and when the saved object has
            // another type, and the check below covers both cases.
            m_buyItemTimes = ZBS.PPE.GetObject("MerchandiseBuyItemTimes", null) as Dictionary<int, int>;
            _preBuyPass = ZBS.PPE.GetInt("MerchandiseModule_BuyPass", 0);
            if (m_buyItemTimes == null)
            {
                m_buyItemTimes = new Dictionary<int, int>();
            }

            // On a fresh save the first item in Order sequence starts unlocked. This list is not
            // written back here; the next UnlockItem call saves the whole list, this id included.
            // An empty item table would make First throw.
            if (m_unlockedItemId.Count == 0)
            {
                var firstItem = GetOrderItemMap().First();
                m_unlockedItemId.Add(firstItem.Key);
            }

            InitNextAddIconInfo();
        }

        public override void Inited()
        {
            base.Inited();

            //预实例化架子
            CreateAllMerchandise();

            // Listeners are added after the rack is built, so a tutorial-finish message cannot try
            // to build the hint before the rack exists.
            Messenger.AddListener("MN_Tutorial_FinishFix", OnFixedTutorialFinish);
            Messenger.AddListener<NPCBase>("MN_NPC_LeaveScene", OnNPCLeaveScene);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            DestroyAllMerchandiseInstance();
            m_merchandiseCache.Clear();
        }

        #region public

        // 获得全部解锁的物品数据
        public List<Item> GetAllUnlockedItem(bool bSort)
        {
            // Ids missing from the table are skipped, so the result can be shorter than the id
            // list.
            List<Item> merchandiseCfg = new List<Item>();
            for (int i = 0; i < m_unlockedItemId.Count; ++i)
            {
                Item itemCfg = GetItemCfgByID(m_unlockedItemId[i]);
                if (itemCfg != null)
                    merchandiseCfg.Add(itemCfg);
            }
            if (bSort)
            {
                // Ascending by Order, found by subtracting one Order from the other.
                merchandiseCfg.Sort((item1, item2) => { return item1.Order - item2.Order; });
            }
            return merchandiseCfg;
        }
        // 获得全部购买的物品
        public List<Item> GetAllBuyItem(bool bSort)
        {
            List<Item> merchandiseCfg = new List<Item>();
            for (int i = 0; i < m_buyItemId.Count; ++i)
            {
                Item itemCfg = GetItemCfgByID(m_buyItemId[i]);
                if (itemCfg != null)
                    merchandiseCfg.Add(itemCfg);
            }
            if (bSort)
            {
                merchandiseCfg.Sort((item1, item2) => { return item1.Order - item2.Order; });
            }
            return merchandiseCfg;
        }

        public List<int> GetAllUnlockedItemId()
        {
            // Returns the live list rather than a copy, so a caller that changes it changes the
            // module's state and what gets saved next.
            return m_unlockedItemId;
        }
        public List<int> GetAllBuyItemId()
        {
            return m_buyItemId;
        }

        public int GetPreItemById(int id)
        {
            // Walks the Order sequence and keeps the last key seen before reaching id. For the
            // sequence A, B, C: B gives A, A gives -1, and an id not in the table gives C.
            Dictionary<int, Item> dic = GetOrderItemMap();
            int preId = -1;
            foreach (KeyValuePair<int, Item> item in dic)
            {
                if (item.Key == id)
                    break;
                preId = item.Key;
            }
            return preId;
        }

        // 获得最后一次购买的物品Id
        public int GetLastBuyItem()
        {
            // Returns the end of the unbroken bought prefix of the Order sequence. If A and B are
            // bought and C is not, the result is B even when D is bought. The result is 0 when the
            // first item is not bought.
            int lastBuyItemId = 0;
            var dict = GetOrderItemMap();
            foreach (var item in dict)
            {
                if (!IsItemBuy(item.Key))
                {
                    return lastBuyItemId;
                }

                lastBuyItemId = item.Key;
            }
            return lastBuyItemId;
        }

        // 获得任意已解锁未购买的物品
        public int GetUnlockNotBuyItem()
        {
            // Walks in unlock order, not in Order sequence, so the result is the earliest unlocked
            // item that is still unbought, or -1.
            foreach (int item in m_unlockedItemId)
            {
                if (!IsItemBuy(item))
                {
                    return item;
                }
            }
            return -1;
        }

        public Item GetItemCfgByID(int id)
        {
            // Reads the live table rather than m_itemMapCache.
            if (MetaDataManager.instance.Item_Map.ContainsKey(id))
                return MetaDataManager.instance.Item_Map[id];
            return null;
        }

        // 解锁物品
        public void UnlockItem(int id)
        {
            // Unlocking twice does nothing and sends no second broadcast.
            if (m_unlockedItemId.Contains(id))
            {
                return;
            }
            m_unlockedItemId.Add(id);
            ZBS.PPE.SetIntList("UnlockItemId", m_unlockedItemId, false);
            Messenger.Broadcast<int>("MN_Merchandise_ItemUnlock", id);
        }

        // 购买物品
        public bool BuyItem(int id)
        {
            // Each item can be bought once. Being unlocked is not checked here, only the clout and
            // prerequisite conditions in CanUnlock.
            if (m_buyItemId.Contains(id))
            {
                return false;
            }
            Item itemCfg = GetItemCfgByID(id);
            if (itemCfg == null)
            {
                return false;
            }
            if (!CanUnlock(id))
            {
                return false;
            }
            BalanceModule balanceModule = Game.Instance.GetModule<BalanceModule>();
            // The price goes in as a negative gold amount, and everything below runs only if the
            // balance module accepts the change.
            if (balanceModule.AddCurrency(BalanceModule.ECurrencyType.eCT_Gold, -itemCfg.MoneyNum, true, false, 0f, 0f, null, "购买货品", id.ToString()))
            {
                Dictionary<int, Item> map = GetOrderItemMap();
                bool bNext = false;
                // Unlocks the item right after id in the Order sequence. When id is the last one,
                // nothing is unlocked.
                foreach (KeyValuePair<int, Item> item in map)
                {
                    if (bNext)
                    {
                        UnlockItem(item.Key);
                        break;
                    }
                    if (item.Key == id)
                        bNext = true;
                }
                // Rewards are granted before the id is recorded. Listeners of the unlock broadcast
                // above still see this item as unbought.
                AddToBalance(itemCfg);

                m_buyItemId.Add(id);
                ZBS.PPE.SetIntList("MerchandiseBuyItemId", m_buyItemId,false);
                // The hint may point at the item just bought, so it is removed here. Only
                // CreateAddMerchandiseRemind creates a new one.
                DestroyMerchandiseAdd();
                Messenger.Broadcast<int>("MN_Merchandise_ItemBuy", id);
                BIReporter(id);
                return true;
            }
            return false;
        }

        public KeyValuePair<bool, int> CheckBuyMoneyEnough(int id)
        {
            Item itemCfg = GetItemCfgByID(id);
            // Requires an id present in the table, because the config is used without a null
            // check. The pair's Key is what CheckCanBuy reads as "enough gold".
            return Game.Instance.GetModule<BalanceModule>().CheckCurrency(BalanceModule.ECurrencyType.eCT_Gold, -itemCfg.MoneyNum);
        }

        public void BIReporter(int id)
        {
            Dictionary<string, object> parames = BIHelper.instance.GetLogHead();

            NPCModule npcModule = Game.Instance.GetModule<NPCModule>();
            parames.Add("itemID", id);
            parames.Add("NPCOrderID", npcModule.npcBIData.RecentPurchaseOrderId);
            var npcID = 0;
            if (npcModule.npcBIData.RecentPurchaseOrderId != 0)
            {
                // An order id of 0 stands for "no recent order", and only a nonzero id is looked
                // up, which leaves NPCID at 0 otherwise.
                npcID = MetaDataManager.instance.NPCOrder_Map[npcModule.npcBIData.RecentPurchaseOrderId].NPC;
            }
            parames.Add("NPCID", npcID);
            parames.Add("NPCParam", npcModule.npcBIData.RecentPurchaseRound);

            // The number of purchase NPCs served since the previous item purchase. A current count
            // of 12 with 9 stored gives 3, and then 12 is stored.
            int buypass = npcModule.npcBIData.ServedPurchaseNPCCount - _preBuyPass;
            parames.Add("buypass", buypass);
            BIHelper.instance.ReportWithHead("ohayoo_game_item", parames);

            _preBuyPass = npcModule.npcBIData.ServedPurchaseNPCCount;
            ZBS.PPE.SetInt("MerchandiseModule_BuyPass", _preBuyPass, false);
        }

        private void AddToBalance(Item itemCfg)
        {
            BalanceModule balanceModule = Game.Instance.GetModule<BalanceModule>();
            // Each reward field is granted only when positive. Clout here is a reward, while
            // CheckClout reads CloutNum as the requirement.
            if (itemCfg.Clout > 0)
            {
                balanceModule.AddCurrency(BalanceModule.ECurrencyType.eCT_Dentiment, itemCfg.Clout, false, false, 0f, 0f, null, "", "");
            }
            if (itemCfg.OffLineAdd > 0)
            {
                balanceModule.AddCurrency(BalanceModule.ECurrencyType.eCT_OfflineEff, itemCfg.OffLineAdd, true, false, 0f, 0f, null, "", "");
            }
            if (itemCfg.OffLineMax > 0)
            {
                balanceModule.AddCurrency(BalanceModule.ECurrencyType.eCT_OfflineUpperLimit, itemCfg.OffLineMax, true, false, 0f, 0f, null, "", "");
            }
        }

        public RackMerchandise GetMerchandiseInstanceByID(int id)
        {
            return GetMerchandiseInst(id);
        }

        // 检测物品是否可解锁，条件包括
        // 1.碑文够，2.前置物品解锁
        public bool CanUnlock(int id)
        {
            // Both checks must pass, and the prerequisite check is skipped when the clout check
            // fails.
            bool result = true;
            result = result && CheckClout(id) && CheckPreId(id);
            return result;
        }

        public bool CheckCanBuy(int id)
        {
            // Unlike BuyItem, this also requires the item to be unlocked, and it reports whether
            // gold is enough without spending any.
            if (!m_unlockedItemId.Contains(id))
            {
                return false;
            }

            if (CanUnlock(id))
            {
                Item itemCfg = GetItemCfgByID(id);
                if (itemCfg == null)
                {
                    return false;
                }
                 
                if (Game.Instance.GetModule<BalanceModule>().CheckCurrency(BalanceModule.ECurrencyType.eCT_Gold, -itemCfg.MoneyNum).Key)
                {
                    return true;
                }
            }

            return false; 
        } 

        public bool CheckClout(int id, bool showLog = false)
        {
            BalanceModule balanceModule = Game.Instance.GetModule<BalanceModule>();
            Item itemCfg = GetItemCfgByID(id);
            // Passes when the current amount minus CloutNum is still zero or more: 50 against a
            // CloutNum of 30 leaves 20 and passes, while 20 against 30 fails.
            if (balanceModule.GetCurrency(BalanceModule.ECurrencyType.eCT_Dentiment) + -itemCfg.CloutNum >= 0)
            {
                return true;
            }
          
            return false;
        }

        public bool CheckPreId(int id, bool showLog = false)
        {
            Item itemCfg = GetItemCfgByID(id);
            // A PreDecID of -1 means no prerequisite. Any other value must be a bought decoration
            // in DecorationsModule.
            if (itemCfg.PreDecID == -1)
            {
                return true;
            }
            if (Game.Instance.GetModule<DecorationsModule>().CheckIdBuy(itemCfg.PreDecID, false))
            {
                return true;
            } 
            return false;
        }

        public bool IsItemBuy(int id)
        {
            return m_buyItemId.Contains(id);
        }
        public bool IsItemUnlock(int id)
        {
            return m_unlockedItemId.Contains(id);
        }

        public int GetItemBuyTimes(int id)
        {
            // Ids that were never recorded count as 0.
            if (m_buyItemTimes == null || !m_buyItemTimes.ContainsKey(id))
            {
                return 0;
            }
            return m_buyItemTimes[id];
        }

        public void RecordItemBuy(int id)
        {
            if (m_buyItemTimes == null)
            {
                m_buyItemTimes = new Dictionary<int, int>();
            }
            if (m_buyItemTimes.ContainsKey(id))
            {
                m_buyItemTimes[id] = m_buyItemTimes[id] + 1;
            }
            else
            {
                m_buyItemTimes.Add(id, 1);
            }

            // Saves the whole dictionary on every call.
            ZBS.PPE.SetObject("MerchandiseBuyItemTimes", m_buyItemTimes, false);
        }

        public Dictionary<int, Item> GetOrderItemMap()
        {
            CheckItemMapCache();
            
            // Negating Order inside a descending sort gives ascending Order, and the result is a
            // new dictionary on each call. The methods here read its enumeration order as the item
            // sequence, and ties keep the cache's order.
            return m_itemMapCache.OrderByDescending(r => -r.Value.Order).ToDictionary(r => r.Key, r => r.Value);
        }

        public Dictionary<int, Item> GetItemMap()
        {
            CheckItemMapCache();

            // Returns the shared cache itself, not a copy.
            return m_itemMapCache;
        }

        private void CheckItemMapCache()
        {
            if (m_itemMapCache == null)
            {
                m_itemMapCache = new Dictionary<int, Item>(MetaDataManager.instance.Item_Map);
            }
        }
        
        public int GetTetrisReward()
        {
            int Reward = 0;
            foreach (int id in m_buyItemId)
            {
                // Uses the table indexer directly, so a bought id missing from the table throws
                // here instead of being skipped.
                Item item = MetaDataManager.instance.Item_Map[id];
                if (item.OffLineAdd > 0)
                {
                    Reward +=  item.OffLineAdd;
                }
            }
            return Reward;
        }

        public void CheckUnlockState(int id)
        {
            // All checks go through the module fetched from Game rather than this instance's
            // fields directly.
            if (m_merchandiseModule.GetItemCfgByID(id) == null)
                return;
            if (m_merchandiseModule.IsItemUnlock(id))
            {
                var win = OhayooUGUI.GetOrOpenPanelUIWindow("RackItemPanel", "Normal");
                win.GetUserData<RackItemPageData>("_", true).userID = id;
            }
            else
            {
                // A locked item can be selected only when the item before it is unlocked. For the
                // first item GetPreItemById gives -1, which leads to the tip branch.
                int preItemId = m_merchandiseModule.GetPreItemById(id);
                if (m_merchandiseModule.IsItemUnlock(preItemId))
                {
                    var win = OhayooUGUI.GetOrOpenPanelUIWindow("RackPanel", "Normal");
                    win.GetUserData<RackPageData>("ItemSelectItem", true).userID = id;
                }
                else
                {
                    TopTip.ShowSysTip(OStringTable.GetString("TID_NEXT_NOT_UNLOCK_2"));
                }
            }
        }

        public void GoToSelectDecoration(int id)
        {
            var win = OhayooUGUI.GetOrOpenPanelUIWindow("RackPanel", "Normal");
            win.GetUserData<RackPageData>("ItemSelectItem", true).userID = id;
        }

        /// <summary>
        /// 获取图集 small/big
        /// </summary>
        public string GetItemAtlas(bool small = true)
        {
            if (small)
            {
                return "ABAsset/UI/Atlas/Item/ItemSmall.spriteatlas";
            }
            return "ABAsset/UI/Atlas/Item/ItemBig.spriteatlas";
        }

        #endregion

        #region private

        private Transform MerchandiseItemRoot
        {
            get
            {
                return Game.Instance.SceneRefObj.MerchandiseRootRef;
            }
        }
        private MerchandiseModule m_merchandiseModule
        {
            get
            {
                return Game.Instance.GetModule<MerchandiseModule>();
            }
        }

        private void InitNextAddIconInfo()
        {
            //需要收集的都放入表格根据order进行排序计算
            m_nextMerchandiseOrDecorationCashList = MetaDataManager.instance.AddLead_Map.Values.ToList();
            // Ascending by Id, so a lower Id is suggested first.
            m_nextMerchandiseOrDecorationCashList.Sort((a1, a2) => { return a1.Id - a2.Id; });
        }

        private void CreateAllMerchandise(bool bHideOnCreate = false, Action onAllCreated = null)
        {
            // Bought items in Order sequence. The rack is rebuilt from scratch each time.
            List<Item> allItems = m_merchandiseModule.GetAllBuyItem(true);
            DestroyAllMerchandiseInstance();
            int allItemCount = allItems.Count;
            for (int i = 0; i < allItems.Count; ++i)
            {
                // The bought-item count goes in as the index, not i, so every item uses the same
                // picture slot: with 3 items bought, all three use ShowPic3.
                string itemPrefabPath = GetItemResPath(allItems[i], allItems.Count);
                if (m_merchandiseCache.ContainsKey(itemPrefabPath))
                {
                    GameObject merchandiseGo = GameObject.Instantiate(m_merchandiseCache[itemPrefabPath],
                        MerchandiseItemRoot);
                    RackMerchandise inst = merchandiseGo.AddComponent<RackMerchandise>();
                    inst.MerchandiseSR = merchandiseGo.GetComponent<SpriteRenderer>();
                    inst.SetShowItem(allItems[i]);
                    m_merchandiseInst.Add(allItems[i].Id, inst);
                    if (bHideOnCreate)
                    {
                        merchandiseGo.SetActive(false);
                    }
                    // The counter of unfinished items is shared with the async callbacks below,
                    // because the lambda captures the variable itself. With 3 items of which 2 are
                    // cached, it is 1 after the loop and reaches 0 in the callback.
                    --allItemCount;
                }
                else
                {
                    // The loop index is copied, so each callback refers to its own item instead of
                    // the final loop value.
                    int curItemIndex = i;
                    AssetLoaderUtil.LoadAssetAsync<GameObject>(itemPrefabPath, (obj, bSucc, path) =>
                    {
                        GameObject go = GameObject.Instantiate(obj, MerchandiseItemRoot);
                        RackMerchandise inst = go.AddComponent<RackMerchandise>();
                        inst.MerchandiseSR = go.GetComponent<SpriteRenderer>();
                        inst.SetShowItem(allItems[curItemIndex]);
                        m_merchandiseInst.Add(allItems[curItemIndex].Id, inst);
                        // Another callback for the same path may already have cached the prefab,
                        // so the cache is filled only once.
                        if (!m_merchandiseCache.ContainsKey(itemPrefabPath))
                        {
                            m_merchandiseCache.Add(itemPrefabPath, obj);
                        }
                        --allItemCount;
                        if (bHideOnCreate)
                        {
                            go.SetActive(false);
                        }
                        if (allItemCount == 0)
                        {
                            onAllCreated?.Invoke();
                        }
                    });
                }
            }

            // Covers the case where every prefab was cached or no items are bought, which fires
            // the callback synchronously.
            if (allItemCount == 0)
            {
                onAllCreated?.Invoke();
            }
            // The hint is not built while an item-get process is running, and
            // OnFixedTutorialFinish makes the same check.
            if (!Game.Instance.GetModule<ItemGetProcessModule>().IsInProcess())
            {
                CreateAddMerchandiseRemind(false);
            }
        }

        /// <summary>
        /// Set when a hint rebuild was asked for from an async callback, and consumed by the next
        /// OnUpdate.
        /// </summary>
        bool m_callCreateAddMerchandiseRemindNextFrame;
        public void CreateAddMerchandiseRemind(bool bCallFromAsyncCallback)
        {
            if (bCallFromAsyncCallback)
            {
                m_callCreateAddMerchandiseRemindNextFrame = true;
                return;
            }

            if (m_bMerchandiseAddInstLoading)
            {
                return;
            }
            
            // The old hint is removed before the tutorial check, so before that tutorial is
            // finished no hint stays on the rack.
            DestroyMerchandiseAdd();
            if (!Game.Instance.GetModule<TutorialModule>().FinishedFixtutorial())
            {
                return;
            }
            var decorationModule = Game.Instance.GetModule<DecorationsModule>();
            string path = "";
            int itemId = 0;
            int merchandiseId = 0;
            for (int i = 0; i < m_nextMerchandiseOrDecorationCashList.Count; ++i)
            {
                bool bUnlock = false;
                // The sign of itemId records the kind of target: positive for an item, negative
                // for a decoration. TypeParam 7 on a decoration row gives -7, which later calls
                // SetDecoration(7).
                if (m_nextMerchandiseOrDecorationCashList[i].Type == (int)ResType.eRT_Item)
                {
                    bUnlock = IsItemBuy(m_nextMerchandiseOrDecorationCashList[i].TypeParam);
                    itemId = m_nextMerchandiseOrDecorationCashList[i].TypeParam;
                }
                else
                {
                    bUnlock = decorationModule.CheckIdBuy(m_nextMerchandiseOrDecorationCashList[i].TypeParam, false);
                    itemId = -m_nextMerchandiseOrDecorationCashList[i].TypeParam;
                }
                if (!bUnlock)
                {
                    path = m_nextMerchandiseOrDecorationCashList[i].Prefab;
                    merchandiseId = m_nextMerchandiseOrDecorationCashList[i].Id;
                    break;
                }
            }
            // An empty path means every target is bought, so no hint is shown.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // Loaded synchronously, unlike the rack prefabs.
            var go =  UnityEngine.Object.Instantiate(AssetLoaderUtil.LoadAsset<GameObject>(path), MerchandiseItemRoot);
            m_merchandiseAddInst = go.GetComponent<MerchandiseAdd>();
            m_merchandiseAddInst.id = merchandiseId;
            if (itemId > 0)
            {
                m_merchandiseAddInst.SetItem(itemId);
            }
            else if (itemId < 0)
            {
                m_merchandiseAddInst.SetDecoration(-itemId);
            }
        }

        public void AddNewMerchandiseToRack(int id, Action cb = null)
        {
            // Everything is built hidden and all of it is shown only once the last object exists,
            // so the rack never appears half-built.
            CreateAllMerchandise(true, () => {
                foreach (KeyValuePair<int, RackMerchandise> item in m_merchandiseInst)
                {
                    item.Value.gameObject.SetActive(true);
                }

                if (cb != null)
                    cb();
            });
        }

        public void DestroyMerchandiseAdd()
        {
            // The Unity null check also treats an already destroyed object as missing.
            if (m_merchandiseAddInst != null)
                GameObject.Destroy(m_merchandiseAddInst.gameObject);

            m_merchandiseAddInst = null;
        }

        public RackMerchandise GetMerchandiseInst(int id)
        {
            // Gives null for unbought ids, and also while async rack loads are still pending.
            if(m_merchandiseInst.ContainsKey(id))
                return m_merchandiseInst[id];
            return null;
        }

        void DestroyAllMerchandiseInstance()
        {
            foreach (KeyValuePair<int, RackMerchandise> item in m_merchandiseInst)
            {
                // Entries whose objects Unity has already destroyed are skipped but still cleared.
                if (item.Value != null)
                    GameObject.Destroy(item.Value.gameObject);
            }
            m_merchandiseInst.Clear();
        }


        string GetItemResPath(Item itemCfg, int index)
        {
            string pathName = "";
            // Indexes 1 to 15 pick the matching picture field. Any other index, and any empty
            // field, fall back to ShowPic15, so 20 bought items all use ShowPic15.
            if (index == 1)
            {
                pathName = itemCfg.ShowPic1;
            }
            if (index == 2)
            {
                pathName = itemCfg.ShowPic2;
            }
            if (index == 3)
            {
                pathName = itemCfg.ShowPic3;
            }
            if (index == 4)
            {
                pathName = itemCfg.ShowPic4;
            }
            if (index == 5)
            {
                pathName = itemCfg.ShowPic5;
            }
            if (index == 6)
            {
                pathName = itemCfg.ShowPic6;
            }
            if (index == 7)
            {
                pathName = itemCfg.ShowPic7;
            }
            if (index == 8)
            {
                pathName = itemCfg.ShowPic8;
            }
            if (index == 9)
            {
                pathName = itemCfg.ShowPic9;
            }
            if (index == 10)
            {
                pathName = itemCfg.ShowPic10;
            }
            if (index == 11)
            {
                pathName = itemCfg.ShowPic11;
            }
            if (index == 12)
            {
                pathName = itemCfg.ShowPic12;
            }
            if (index == 13)
            {
                pathName = itemCfg.ShowPic13;
            }
            if (index == 14)
            {
                pathName = itemCfg.ShowPic14;
            }
            if (index == 15)
            {
                pathName = itemCfg.ShowPic15;
            }
            if (string.IsNullOrEmpty(pathName))
            {
                pathName = itemCfg.ShowPic15;
            }
            // Paths with no extension are treated as prefabs.
            if (!Path.HasExtension(pathName))
            {
                pathName += ".prefab";
            }
            return pathName;
        }

        public void AddRackMerchandiseClickListener(Action<int, int> cb)
        {
            m_checkoutMerchandiseOnClick += cb;
        }

        public void RemoveRackMerchandiseClickListener(Action<int, int> cb)
        {
            m_checkoutMerchandiseOnClick -= cb;
        }

        public void OnRackMerchandiseClick(int itemId)
        {
            // The stand index comes from NPCModule and is passed on to every listener along with
            // the item id.
            int indexInLine = Game.Instance.GetModule<NPCModule>().GetCheckOutNPCStandIndexWithHighestPriority(itemId);
            m_checkoutMerchandiseOnClick?.Invoke(itemId, indexInLine);
        }

        public void PlayMerchandiseClickEffect(int itemId)
        {
            if (m_highLightGo == null)
            {
                m_highLightGo = AssetLoaderUtil.LoadAsset<GameObject>(highLightPath);
            }

            RackMerchandise itemInstance = GetMerchandiseInstanceByID(itemId);
            if (itemInstance != null)
            {
                // Spawned at the rack object's position with no parent. Nothing is spawned if the
                // item has no rack object.
                var go = GameObject.Instantiate(m_highLightGo);
                go.transform.position = itemInstance.transform.position;
            }
        }

        public void ToggleMerchandiseHighLight(int id, string npcGuid, bool bHighLight)
        {
            List<int> destroyLights = new List<int>();
            // An NPC highlights at most one item at a time: lighting a new item removes that NPC's
            // guid from all other items.
            if (bHighLight)
            {
                if (m_highLightItems.ContainsKey(id))
                {
                    if (!m_highLightItems[id].refNPCGuid.Contains(npcGuid))
                    {
                        m_highLightItems[id].refNPCGuid.Add(npcGuid);
                    }
                }
                else
                {
                    MerchandiseHighLight highLightData = new MerchandiseHighLight();
                    highLightData.refNPCGuid.Add(npcGuid);
                    m_highLightItems.Add(id, highLightData);
                }

                RackMerchandise itemInstance = GetMerchandiseInstanceByID(id);
                if (itemInstance != null)
                {
                    // The flash starts again even when the item was already lit by another NPC.
                    itemInstance.ShowFlashLightEffect();
                }

                // If NPC "a" lights item 5 and then item 8, item 5 loses "a"; when that empties
                // its set, item 5 stops flashing, but if "b" also lit it, item 5 keeps flashing.
                foreach (KeyValuePair<int, MerchandiseHighLight> item in m_highLightItems)
                {
                    if (item.Key == id)
                        continue;
                    if (!item.Value.refNPCGuid.Contains(npcGuid))
                        continue;
                    item.Value.refNPCGuid.Remove(npcGuid);
                    if (item.Value.refNPCGuid.Count == 0)
                    {
                        destroyLights.Add(item.Key);
                    }
                }
            }
            else
            {
                // When turning off, id is ignored and the NPC's guid is removed from every item.
                foreach (KeyValuePair<int, MerchandiseHighLight> item in m_highLightItems)
                {
                    if (!item.Value.refNPCGuid.Contains(npcGuid))
                        continue;
                    item.Value.refNPCGuid.Remove(npcGuid);
                    if (item.Value.refNPCGuid.Count == 0)
                    {
                        destroyLights.Add(item.Key);
                    }
                }
            }

            // Dictionary entries are removed only after the loops, because removing them while
            // enumerating the dictionary would throw.
            for (int i = 0; i < destroyLights.Count; ++i)
            {
                m_highLightItems.Remove(destroyLights[i]);
                RackMerchandise itemInstance = GetMerchandiseInstanceByID(destroyLights[i]);
                if (itemInstance != null)
                {
                    itemInstance.StopFlashLightEffect();
                }
            }
        }

        private void OnFixedTutorialFinish()
        {
            //有可能周边增加过程没结束，过程结束后会创建
            if (Game.Instance.GetModule<ItemGetProcessModule>().IsInProcess())
            {
                return;
            }
            // Otherwise the hint is built now that the tutorial condition holds.
            CreateAddMerchandiseRemind(false);
            
        }

        public void DestroyStarFx()
        {
            foreach (var item in m_merchandiseInst)
            {
                // Forwards to every current rack object.
                item.Value.DestroyStarFx();
            }
        }

        #endregion

        #region loop

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            //物品区添加物品可能会回调中途结束引导流程，会把提示cell立刻销毁，而此函数在迭代器上一层被调用，会导致报错
            if (m_callCreateAddMerchandiseRemindNextFrame)
            {
                // The flag is cleared before the rebuild runs, so several deferred requests lead
                // to only one rebuild per frame.
                m_callCreateAddMerchandiseRemindNextFrame = false;
                CreateAddMerchandiseRemind(false);
            }
        }

        #endregion

        private void OnNPCLeaveScene(NPCBase npc)
        {
            // The id is ignored in the "off" path, so every highlight held by the leaving NPC is
            // released.
            ToggleMerchandiseHighLight(0, npc.uid, false);
        }
    }

    public class MerchandiseHighLight
    {
        /// <summary>
        /// A set, so the same guid never counts twice toward keeping an item lit.
        /// </summary>
        public HashSet<string> refNPCGuid = new HashSet<string>();
    }
}
