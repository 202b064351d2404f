/*
 * Keeps each decoration's saved state (locked, unlocked or bought, and whether it is in use),
 * reconciles it with the decoration config table, and mirrors the in-use decorations as scene
 * objects. Init loads the saved map, adds config entries it lacks, groups entries by config
 * Classtype and makes sure each group's first unbought non-preset item is unlocked; Inited then
 * adopts preset scene objects before loading the rest asynchronously. Buying needs the UnLock
 * state and passing prerequisite, popularity and gold checks; it then deducts gold, marks the item
 * bought, unlocks the next locked item in its group, grants rewards, saves and broadcasts. Using
 * an item clears the previous in-use item of the same Classtype and swaps its scene object. The
 * per-type map shares its DecorationData objects with the saved map, so a change made through
 * either one is persisted by SaveData.
 */
using ConfigToolGenerator;
using DebugUtils;
using Game.Framework;
using JacobGames.SuperInvoke;
using Newtonsoft.Json;
using Ohayoo.RDCenter.uGUI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZalvaNor.Game;
using ZBS;

public class DecorationsModule : GameModuleBase
{
    private DebugHelper debugHelper = ADebug.DebugCreater("DecorationsModule");
    /// <summary>
    /// Saved state keyed by decoration id; it is the only collection written by SaveData, and it
    /// may also hold ids that are no longer in the config table.
    /// </summary>
    [SerializeField] public Dictionary<int, DecorationData> decorationDataMap;
    /// <summary>
    /// Config Classtype to id to DecorationData, holding the same objects as decorationDataMap.
    /// Only ids found in the config are grouped here, so lookups that go through this map return
    /// null for ids missing from the config.
    /// </summary>
    public Dictionary<int, Dictionary<int, DecorationData>> decorationDataMapByType = new Dictionary<int, Dictionary<int, DecorationData>>();
    /// <summary>
    /// Every Classtype that has at least one grouped entry, filled during InitFromConfig.
    /// </summary>
    public HashSet<int> decorationTypeList = new HashSet<int>();
    /// <summary>
    /// Ids whose inUse flag is set; UseDecoration keeps it in step with the flags, and
    /// CreateAllDecorations and ProcessAllPresetDecorations read it to decide what appears in the
    /// scene.
    /// </summary>
    public HashSet<int> onUseDecoration = new HashSet<int>();
    /// <summary>
    /// Lock cannot be bought, UnLock can be bought, HaveBuy is owned; buying moves an item from
    /// UnLock to HaveBuy and unlocks the next locked item in its group.
    /// </summary>
    public enum DecorationState
    {
        Lock, UnLock, HaveBuy
    }
    /// <summary>
    /// Keys of the result map from CheckCanBuyDecoration, one per purchase requirement.
    /// </summary>
    public enum DecorationUnlockNeed
    {
        UnlockNum, CloutNum, PreDecID
    }
    [Serializable]
    public class DecorationData
    {
        public int id;
        public DecorationState decorationState;
        /// <summary>
        /// Only one item per Classtype is meant to have this set; UseDecoration clears the first
        /// set flag in the group before setting a new one.
        /// </summary>
        public bool inUse;
        /// <summary>
        /// Copied from the config InClassOrder at every init; -1 marks an item that starts in the
        /// room, and sorting by this value puts such items first in their group.
        /// </summary>
        public int order;
    }
    public override void Init()
    {
        base.Init();
        // A missing save yields the empty dictionary passed as the default, so on a first run
        // every entry comes from InitFromConfig.
        decorationDataMap = PPE.GetObject("decoration", new Dictionary<int, DecorationData>()) as Dictionary<int, DecorationData>;
        InitFromConfig();
        // Restores the served-NPC count recorded at the last decoration purchase report so
        // BIReporter can report the difference.
        _preBuyPass = PPE.GetInt("DecorationsModule_BuyPass", 0);
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        DestroyAllDecorations();
    }
    /// <summary>
    /// Preset scene objects are registered first so CreateAllDecorations skips their ids and does
    /// not load a second copy.
    /// </summary>
    public override void Inited()
    {
        base.Inited();
        ProcessAllPresetDecorations();
        CreateAllDecorations();
    }

    //初始化装饰物数据
    private void InitFromConfig()
    {

        // Negating the key inside a descending sort gives ascending ClassNum; the order only has
        // effect through how the resulting dictionary is enumerated below.
        var sortedDecoration = Singleton<MetaDataManager>.instance.Decoration_Map.OrderByDescending(r => -r.Value.ClassNum).ToDictionary(r => r.Key, r => r.Value);

        foreach (var decorateConfig in sortedDecoration)
        {
            // Saved entries are kept as they are; only ids new to the save get defaults, with
            // preset items (InClassOrder -1) already bought and in use, and all others locked.
            if (!decorationDataMap.ContainsKey(decorateConfig.Key))
            {
                DecorationData decorationData = new DecorationData()
                {
                    id = decorateConfig.Key,
                    order = decorateConfig.Value.InClassOrder,
                    inUse = decorateConfig.Value.InClassOrder == -1,
                    decorationState = (decorateConfig.Value.InClassOrder != -1) ? DecorationState.Lock : DecorationState.HaveBuy
                };
                decorationDataMap.Add(decorateConfig.Key, decorationData);
            }
        }

        // Builds the per-type groups and the in-use set from the saved map, skipping saved ids
        // that the config no longer has.
        foreach (var decorateData in decorationDataMap)
        {
            if (sortedDecoration.TryGetValue(decorateData.Key, out Decoration dec))
            {
                if (!decorationDataMapByType.ContainsKey(dec.Classtype))
                {
                    decorationDataMapByType.Add(dec.Classtype, new Dictionary<int, DecorationData>());
                }
                // Refreshes the saved order from the config so that a changed InClassOrder takes
                // effect on the next init.
                decorateData.Value.order = dec.InClassOrder;
                decorationDataMapByType[dec.Classtype].Add(decorateData.Key, decorateData.Value);
                decorationTypeList.Add(dec.Classtype);
                if (decorateData.Value.inUse)
                {
                    onUseDecoration.Add(decorateData.Key);
                }
            }
        }
        // Walks each group in ascending order, skips presets and stops at the first other item: an
        // UnLock item is left alone and a Lock item is unlocked, while bought items are passed
        // over. Example: orders -1, 1 (HaveBuy), 2 (Lock), 3 (Lock) turns the order-2 item into
        // UnLock.
        foreach (var decorateData in decorationDataMapByType)
        {
            foreach (var decorationById in GetDecorationDataMapFromTypeByType(decorateData.Key))
            {
                if (!StartInRoom(decorationById.Key))
                {
                    if (decorationById.Value.decorationState == DecorationState.UnLock)
                        break;

                    if (decorationById.Value.decorationState == DecorationState.Lock)
                    {
                        GetDecorationDataFromTypeById(decorationById.Value.id).decorationState = DecorationState.UnLock;
                        break;
                    }
                }
            }
        }
        SaveData();
    }
    private void SaveData()
    {
        PPE.SetObject("decoration", decorationDataMap);
    }

    public Decoration GetDecorationFromConfigById(int id)
    {
        Singleton<MetaDataManager>.instance.Decoration_Map.TryGetValue(id, out Decoration dec);
        return dec;
    }
    /// <summary>
    /// Goes through the config Classtype to the per-type group; returns null when the id is not in
    /// the config or not grouped. The object it returns is the same one stored in
    /// decorationDataMap.
    /// </summary>
    public DecorationData GetDecorationDataFromTypeById(int id)
    {
        var dec = GetDecorationFromConfigById(id);
        if (dec != null)
        {
            if (decorationDataMapByType.TryGetValue(dec.Classtype, out var decorationData) && decorationData != null)
            {
                decorationData.TryGetValue(id, out var decorationDataById);
                return decorationDataById;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns a new dictionary of the id's group sorted by ascending order, e.g. orders 2, -1, 1
    /// become -1, 1, 2. Adding or removing keys does not touch the stored group, but its values are
    /// the shared DecorationData objects.
    /// </summary>
    public Dictionary<int, DecorationData> GetDecorationDataMapFromTypeById(int id)
    {
        var dec = GetDecorationFromConfigById(id);
        if (dec != null)
        {
            decorationDataMapByType.TryGetValue(dec.Classtype, out Dictionary<int, DecorationData> decorationData);
            if (decorationData != null)
            {
                return decorationData.OrderByDescending(r => -r.Value.order).ToDictionary(r => r.Key, r => r.Value);
            }
        }
        return null;
    }
    public Dictionary<int, DecorationData> GetDecorationDataMapFromTypeByType(int typeId)
    {
        decorationDataMapByType.TryGetValue(typeId, out var decorationData);
        if (decorationData != null)
        {
            return decorationData.OrderByDescending(r => -r.Value.order).ToDictionary(r => r.Key, r => r.Value);
        }
        return null;
    }
    public DecorationData GetDecorationDataById(int id)
    {
        decorationDataMap.TryGetValue(id, out var decorationData);
        return decorationData;
    }
    /// <summary>
    /// True only when the config entry exists and has InClassOrder -1; unknown ids give false.
    /// </summary>
    public bool StartInRoom(int id)
    {
        var dec = GetDecorationFromConfigById(id);
        if (dec != null)
        {
            if (dec.InClassOrder == -1)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns true as soon as the group holds any item that does not start in the room; a missing
    /// group, or one made only of presets, gives false.
    /// </summary>
    public bool CheckGroupHaveNoStartInRoom(int groupId)
    {
        if (decorationDataMapByType.TryGetValue(groupId, out var decorationData))
        {
            foreach (var decorationById in decorationData)
            {
                if (!StartInRoom(decorationById.Key))
                {
                    return true;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Returns the id that comes just before this one in its ordered group, 0 when it is first, and
    /// -1 when its group or the id itself is not found. Example: ids 100, 101, 102 at orders -1, 1,
    /// 2 give 101 for 102 and 0 for 100.
    /// </summary>
    public int GetPreDecoration(int id)
    {
        var decorationData = GetDecorationDataMapFromTypeById(id);
        if (decorationData != null)
        {
            int preDecorationId = 0;
            foreach (var decoration in decorationData)
            {
                if (decoration.Key == id)
                {
                    return preDecorationId;
                }
                preDecorationId = decoration.Key;
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns the id just before the first locked item of the ordered group, 0 if the first item
    /// is locked, and -1 when the group is missing or has no locked item.
    /// </summary>
    public int GetLastUnlockDecoration(int typeId)
    {
        var decorationData = GetDecorationDataMapFromTypeByType(typeId);
        if (decorationData != null)
        {
            int preDecorationId = 0;
            foreach (var decoration in decorationData)
            {
                if (decoration.Value.decorationState == DecorationState.Lock)
                {
                    return preDecorationId;
                }
                preDecorationId = decoration.Key;
            }
        }
        return -1;
    }

    /// <summary>
    /// Scans the whole saved map, so presets, which start as HaveBuy, are included.
    /// </summary>
    public List<int> GetAllBuyDecoration()
    {
        var decorationData = new List<int>();
        foreach (var item in decorationDataMap)
        {
            if (item.Value.decorationState == DecorationState.HaveBuy)
            {
                decorationData.Add(item.Key);
            }
        }
        return decorationData;
    }

    /// <summary>
    /// Sums the positive OffLineAdd values of all bought decorations; e.g. bought items with 5, 0
    /// and 3 give 8.
    /// </summary>
    public int GetTetrisReward()
    {
        int count = 0;
        foreach (var item in decorationDataMap)
        {
            if (item.Value.decorationState == DecorationState.HaveBuy)
            {
                // Indexes the config directly, so each bought id must still be in the config
                // table.
                var dec = Singleton<MetaDataManager>.instance.Decoration_Map[item.Value.id];
                if (dec.OffLineAdd > 0)
                {
                    count += dec.OffLineAdd;
                }
            }
        }
        return count;
    }

    public string GetItemAtlas(bool small)
    {
        if (small)
        {
            return "ABAsset/UI/Atlas/Decoration/DecorationSmall.spriteatlas";
        }
        else
        {
            return "ABAsset/UI/Atlas/Decoration/DecorationBig.spriteatlas";
        }
    }


    /// <summary>
    /// Sets UnLock whatever the previous state was, then saves and broadcasts; ids missing from the
    /// saved map are ignored without a message.
    /// </summary>
    public void UnlockDecoration(int id)
    {
        if (decorationDataMap.TryGetValue(id, out var decorationData) && decorationData != null)
        {
            decorationData.decorationState = DecorationState.UnLock;
            SaveData();
            debugHelper.Log("解锁了装饰物:" + id);
            Messenger.Broadcast("MN_Decoration_Unlock", id);
        }
    }

    /// <summary>
    /// Does nothing for ids missing from the saved map; the new flag is set and saved before the
    /// scene object is replaced asynchronously, so onDecorationLoaded runs only after the prefab
    /// load.
    /// </summary>
    public void UseDecoration(int id, Action onDecorationLoaded = null)
    {
        var decorationData = GetDecorationDataById(id);
        if (decorationData != null)
        {
            var dec = GetDecorationFromConfigById(id);
            var originalDecorationId = 0;
            if (dec != null)
            {

                // Clears at most one in-use item in the group. If the id given is already in use
                // it is cleared here and set again below, and its own scene object is then
                // rebuilt.
                if (decorationDataMapByType.ContainsKey(dec.Classtype))
                {
                    foreach (var item in decorationDataMapByType[dec.Classtype])
                    {
                        if (item.Value.inUse)
                        {
                            item.Value.inUse = false;
                            onUseDecoration.Remove(item.Value.id);
                            originalDecorationId = item.Value.id;
                            Messenger.Broadcast("MN_Decoration_UnUse", originalDecorationId);
                            break;
                        }
                    }
                }

            }

            decorationData.inUse = true;
            SaveData();
            onUseDecoration.Add(id);
            // An originalDecorationId of 0 means nothing was in use, so no registered object is
            // removed unless one is stored under id 0.
            ReplaceDecorationGameObject(originalDecorationId, id, onDecorationLoaded);

            debugHelper.Log("装备了装饰物:" + id);
            Messenger.Broadcast("MN_Decoration_Use", id);
        }
    }

    /// <summary>
    /// Returns true only after gold has been deducted; a missing entry, a state other than UnLock,
    /// a failed check or a failed deduction returns false and changes nothing.
    /// </summary>
    public bool BuyDecoration(int id)
    {
        var decorationData = GetDecorationDataFromTypeById(id);
        if (decorationData != null)
        {
            if (decorationData.decorationState != DecorationState.UnLock)
            {
                Debug.LogError("错误，装饰物还未解锁");
                return false;
            }
            // Every check runs with logging on, so each unmet requirement is logged before the
            // purchase is refused.
            var decoration = CheckCanBuyDecoration(id, true);
            foreach (var item in decoration)
            {
                if (!item.Value)
                {
                    return false;
                }
            }

            var dec = GetDecorationFromConfigById(id);

            if (dec != null)
            {
                // Only gold is spent; the popularity requirement was only compared, not deducted.
                if (ZalvaNor.Game.Game.Instance.GetModule<BalanceModule>().AddCurrency(BalanceModule.ECurrencyType.eCT_Gold, -dec.UnlockNum, true,false,0,0,null,"装饰物消耗",id.ToString()))
                {
                    debugHelper.Log("购买了装饰物:" + id);
                    // Set before the group walk and UnlockDecoration, whose own save therefore
                    // already includes the bought state.
                    GetDecorationDataById(id).decorationState = DecorationState.HaveBuy;
                    var decorationDataTypeMap = GetDecorationDataMapFromTypeById(id);
                    if (decorationDataTypeMap != null)
                    {
                        // Starting at the bought item, unlocks the first locked item that follows
                        // it in order. Example: orders 1 (just bought), 2 (HaveBuy), 3 (Lock)
                        // unlocks the order-3 item; if no locked item follows, nothing changes.
                        bool checkHaveUnlock = false;
                        foreach (var item in decorationDataTypeMap)
                        {
                            if (item.Value.id == id)
                            {
                                checkHaveUnlock = true;
                            }
                            if (checkHaveUnlock && (item.Value.decorationState == DecorationState.Lock))
                            {
                                UnlockDecoration(item.Key);
                                break;
                            }
                        }
                    }

                    // Grants the rewards of the bought item before the final save and broadcast.
                    AddToBalance(dec);

                    SaveData();

                    ZalvaNor.Game.Game.Instance.GetModule<MerchandiseModule>().DestroyMerchandiseAdd();
                    Messenger.Broadcast("MN_Decoration_Buy", id);
                    BIReporter(id);
                    return true;
                }
                else
                {
                    debugHelper.Log("购买装饰物:" + id + " , 失败，金币不足");
                }
            }
        }
        return false;
    }

    int _preBuyPass;
    /// <summary>
    /// Reports a decoration purchase together with the most recent NPC purchase data. buypass is
    /// the number of served purchasing NPCs since the previous report, and that baseline is stored
    /// so it holds across sessions.
    /// </summary>
    public void BIReporter(int id)
    {
        var logHead = BIHelper.instance.GetLogHead();
        var npc = ZalvaNor.Game.Game.Instance.GetModule<NPCModule>();
        logHead.Add("decorationID", id);
        logHead.Add("NPCOrderID", npc.npcBIData.RecentPurchaseOrderId);
        var nPCId = 0;
        // Order id 0 means there is no recent order, and the NPC id stays 0 without a table
        // lookup.
        if (npc.npcBIData.RecentPurchaseOrderId != 0)
        {
            nPCId = Singleton<MetaDataManager>.instance.NPCOrder_Map[npc.npcBIData.RecentPurchaseOrderId].NPC;
        }
        logHead.Add("NPCID", nPCId);
        logHead.Add("NPCParam", npc.npcBIData.RecentPurchaseRound);
        // Example: a stored baseline of 10 and a current count of 14 reports 4, and 14 becomes the
        // new baseline.
        var buyPass = npc.npcBIData.ServedPurchaseNPCCount - _preBuyPass;
        logHead.Add("buypass", buyPass);
        BIHelper.instance.ReportWithHead("ohayoo_game_decoration", logHead);
        _preBuyPass = npc.npcBIData.ServedPurchaseNPCCount;
        PPE.SetInt("DecorationsModule_BuyPass", _preBuyPass);
    }

    /// <summary>
    /// Adds only the reward fields that are above zero; Clout goes to the eCT_Dentiment currency
    /// that CheckClout compares against CloutNum.
    /// </summary>
    private void AddToBalance(Decoration decoration)
    {
        BalanceModule module = ZalvaNor.Game.Game.Instance.GetModule<BalanceModule>();

        if (decoration.Clout > 0)
            module.AddCurrency(BalanceModule.ECurrencyType.eCT_Dentiment, decoration.Clout, false);

        if (decoration.OffLineAdd > 0)
            module.AddCurrency(BalanceModule.ECurrencyType.eCT_OfflineEff, decoration.OffLineAdd);

        if (decoration.OffLineMax > 0)
            module.AddCurrency(BalanceModule.ECurrencyType.eCT_OfflineUpperLimit, decoration.OffLineMax);
    }

    /// <summary>
    /// Only the Lock state is refused here, so an item that is already bought still passes when the
    /// three purchase checks pass.
    /// </summary>
    public bool CheckCanBuyAndUnlockState(int id)
    {
        if (GetDecorationDataFromTypeById(id).decorationState == DecorationState.Lock)
        {
            return false;
        }
        var decoration = CheckCanBuyDecoration(id, false);

        foreach (var item in decoration)
        {
            if (!item.Value)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Builds the dictionary eagerly, so all three checks always run and none of them stops the
    /// others.
    /// </summary>
    public Dictionary<DecorationUnlockNeed, bool> CheckCanBuyDecoration(int id, bool showLog = false)
    {
        return new Dictionary<DecorationUnlockNeed, bool>()
        {
            { DecorationUnlockNeed.PreDecID, CheckPreId(id,showLog) },
            { DecorationUnlockNeed.CloutNum, CheckClout(id,showLog) },
            { DecorationUnlockNeed.UnlockNum, CheckBuyMoney(id,showLog) },
        };
    }

    public bool CheckBuyMoney(int id, bool showLog = false)
    {
        var balanceModule = ZalvaNor.Game.Game.Instance.GetModule<BalanceModule>();
        var dec = GetDecorationFromConfigById(id);
        // Passes when gold minus the price is at least zero; e.g. 500 gold and a price of 500
        // passes, 499 does not.
        if (balanceModule.GetCurrency(BalanceModule.ECurrencyType.eCT_Gold) + (-dec.UnlockNum) >= 0)
        {
            return true;
        }
        if (showLog)
        {
            debugHelper.Log("装饰物:" + id + " , 金币不足");
        }

        return false;
    }

    /// <summary>
    /// Hands the negative price to BalanceModule.CheckCurrency and returns its pair unchanged.
    /// </summary>
    public KeyValuePair<bool, int> CheckBuyMoneyEnough(int id)
    {
        var balanceModule = ZalvaNor.Game.Game.Instance.GetModule<BalanceModule>();
        var dec = GetDecorationFromConfigById(id);

        return balanceModule.CheckCurrency(BalanceModule.ECurrencyType.eCT_Gold, -dec.UnlockNum);
    }

    /// <summary>
    /// CloutNum works as a threshold: the eCT_Dentiment balance must reach it, and it is not spent
    /// by BuyDecoration.
    /// </summary>
    public bool CheckClout(int id, bool showLog = false)
    {
        var balanceModule = ZalvaNor.Game.Game.Instance.GetModule<BalanceModule>();
        var dec = GetDecorationFromConfigById(id);
        if (balanceModule.GetCurrency(BalanceModule.ECurrencyType.eCT_Dentiment) + (-dec.CloutNum) >= 0)
        {
            return true;
        }
        if (showLog)
        {
            debugHelper.Log("装饰物:" + id + " , 人气不足");
        }
        return false;
    }


    /// <summary>
    /// True only when the saved entry exists and is bought; a missing entry is logged as an error
    /// and gives false.
    /// </summary>
    public bool CheckIdBuy(int id, bool showLog = false)
    {
        var preDecorationData = GetDecorationDataById(id);
        if (preDecorationData != null)
        {
            if (preDecorationData.decorationState == DecorationState.HaveBuy)
            {
                return true;
            }
        }
        else
        {
            Debug.LogError("错误，没有找到前置Id:" + id);
        }
        if (showLog)
        {
            debugHelper.Log("装饰物:" + id + " , 前置物没开启");
        }
        return false;
    }

    /// <summary>
    /// A PreDecID of -1 means there is no prerequisite; otherwise the prerequisite, looked up
    /// through its config group, must already be bought.
    /// </summary>
    public bool CheckPreId(int id, bool showLog = false)
    {
        var dec = GetDecorationFromConfigById(id);
        if (dec.PreDecID == -1)
        {
            return true;
        }

        var preDecorationData = GetDecorationDataFromTypeById(dec.PreDecID);
        if (preDecorationData != null)
        {
            if (preDecorationData.decorationState == DecorationState.HaveBuy)
            {
                return true;
            }
        }
        else
        {
            Debug.LogError("错误，没有找到前置Id:" + dec.PreDecID);
        }

        if (showLog)
        {
            debugHelper.Log("装饰物:" + id + " , 前置物没开启");
        }
        return false;
    }

    /// <summary>
    /// An item that is not locked opens its detail window. A locked item opens the rack panel with
    /// it selected only when the item before it in its group is unlocked but not bought; in any
    /// other case a tip is shown.
    /// </summary>
    public void CheckUnlockState(int id)
    {
        var decorationData = GetDecorationDataById(id);
        var dec = GetDecorationFromConfigById(id);

        if (decorationData.decorationState != DecorationState.Lock)
        {
            OhayooUGUI.GetOrOpenPanelUIWindow("DecorationItemShow", "Normal").GetUserData("_", true).userID = id;
        }
        else
        {
            var preDecorationId = GetPreDecoration(dec.Id);
            var preDecorationData = GetDecorationDataById(preDecorationId);
            if (preDecorationData.decorationState == DecorationState.UnLock)
            {
                OhayooUGUI.GetOrOpenPanelUIWindow("RackPanel", "Normal").GetUserData("DecorationPanelSelectItem", true).userID = id;
            }
            else
            {
                TopTip.ShowSysTip (OStringTable.GetString ("TID_NEXT_NOT_UNLOCK_1"));
                return;
            }
        }
    }

    /// <summary>
    /// Selects the id in the rack panel and resets the "_" user data to 0. If the panel view
    /// already exists, its view is rebuilt after a 0.1 delay through SuperInvoke, which lets the
    /// new selection be read.
    /// </summary>
    public void GoToSelectDecoration(int id)
    {
        var window = OhayooUGUI.GetOrOpenPanelUIWindow("RackPanel", "Normal");
        window.GetUserData("DecorationPanelSelectItem", true).userID = id;
        window.GetUserData("_", true).userID = 0;
        if (window.viewBehaviour != null)
        {
            var rackPanel = window.viewBehaviour.GetComponent<RackPanel>();
            SuperInvoke.Run(() =>
            {
                // Unity's bool check on the component is false once the panel has been destroyed,
                // so a panel closed during the delay is not touched.
                if (rackPanel)
                {
                    rackPanel.InitView();
                }
            }, 0.1f);
        }
        
    }

    #region 装饰物创建从Normal

    private Dictionary<int, Decoration> DecorationCfgTable => Singleton<MetaDataManager>.instance.Decoration_Map;
    /// <summary>
    /// Id to live scene component for every decoration currently placed; each registration step
    /// checks it first so one id maps to one object.
    /// </summary>
    private Dictionary<int, SceneDecoration> m_decorations = new Dictionary<int, SceneDecoration>();

    /// <summary>
    /// Queues one asynchronous prefab load per in-use id that is in the config; each object is
    /// instantiated and registered only when its load callback runs.
    /// </summary>
    private void CreateAllDecorations()
    {
        foreach (var decorationId in this.onUseDecoration)
        {
            if (DecorationCfgTable.ContainsKey(decorationId))
            {
                // Skips ids already adopted from the preset scene objects.
                if (m_decorations.ContainsKey(decorationId))
                    continue;

                var decorationCfg = DecorationCfgTable[decorationId];

                AssetLoaderUtil.LoadAssetAsync<GameObject>(decorationCfg.ShowPic1, (obj, bSucc, path) =>
                {
                    var go = GameObject.Instantiate(obj, ZalvaNor.Game.Game.Instance.SceneRefObj.DecorationRootRef);
                    var sceneDecoration = go.GetComponent<SceneDecoration>();
                    if (sceneDecoration == null)
                        sceneDecoration = go.AddComponent<SceneDecoration>();

                    if (go.GetComponent<BoxCollider2D>() == null)
                        go.AddComponent<BoxCollider2D>();

                    sceneDecoration.SetDecorationCfg(decorationCfg);
                    sceneDecoration.Init();
                    m_decorations.Add(decorationCfg.Id, sceneDecoration);
                    ZalvaNor.Game.Game.Instance.GetModule<MerchandiseModule>().CreateAddMerchandiseRemind(true);
                    // Classtype 3 is the group whose object GetCounterDesk returns; placing it
                    // starts NPC spawning and recovery.
                    if (decorationCfg.Classtype == 3)
                    {
                        ZalvaNor.Game.Game.Instance.GetModule<NPCModule>().InitNPCSpawnAndRecoverSceneNPC();
                    }
                });
            }
        }
    }

    /// <summary>
    /// Matches the SceneDecoration objects already in the scene against the in-use set: objects
    /// whose id is not in use are destroyed and the others are adopted.
    /// </summary>
    private void ProcessAllPresetDecorations()
    {
        var sceneDecorations = GameObject.FindObjectsOfType<SceneDecoration>();
        foreach (var item in sceneDecorations)
        {
            if (item == null)
                continue;

            // Must run before the id checks below, which read the id it sets up.
            item.InitFromID();

            if (!onUseDecoration.Contains(item.ID))
            {
                GameObject.Destroy(item.gameObject);
                continue;
            }
            // Ids of 0 or below that are still in use are kept in the scene but not registered.
            if (item.ID > 0)
            {
                if (m_decorations.ContainsKey(item.ID))
                    continue;

                if (item.gameObject.GetComponent<BoxCollider2D>() == null)
                    item.gameObject.AddComponent<BoxCollider2D>();

                m_decorations.Add(item.ID, item);
                if (DecorationCfgTable[item.ID].Classtype == 3)
                {
                    ZalvaNor.Game.Game.Instance.GetModule<NPCModule>().InitNPCSpawnAndRecoverSceneNPC();
                }
            }
        }
    }

    /// <summary>
    /// Destroys the GameObject of every registered decoration that Unity still considers alive,
    /// then empties the registry.
    /// </summary>
    private void DestroyAllDecorations()
    {
        foreach (var item in m_decorations)
        {
            for (int i = 0; i < m_decorations.Count; i++)
            {
                if (item.Value && item.Value.gameObject)
                {
                    GameObject.Destroy(item.Value.gameObject);
                }
            }
        }
        m_decorations.Clear();
    }

    /// <summary>
    /// Returns at once for ids not in the config. The old object is removed only inside the load
    /// callback, so it stays visible until the new prefab has loaded.
    /// </summary>
    private void ReplaceDecorationGameObject(int oldId, int newId, Action cb = null)
    {
        if (!DecorationCfgTable.ContainsKey(newId))
        {
            return;
        }
        var decorationCfg = DecorationCfgTable[newId];

        AssetLoaderUtil.LoadAssetAsync<GameObject>(decorationCfg.ShowPic1, (obj, bSucc, path) =>
        {
            // Removing the old entry before adding the new one also covers oldId equal to newId,
            // so re-equipping the same id does not add a duplicate key.
            if (m_decorations.ContainsKey(oldId))
            {
                GameObject.Destroy(m_decorations[oldId].gameObject);
                m_decorations.Remove(oldId);
            }

            var go = GameObject.Instantiate(obj, ZalvaNor.Game.Game.Instance.SceneRefObj.DecorationRootRef);
            var sceneDecoration = go.GetComponent<SceneDecoration>();
            if (sceneDecoration == null)
                sceneDecoration = go.AddComponent<SceneDecoration>();

            if (go.GetComponent<BoxCollider2D>() == null)
                go.AddComponent<BoxCollider2D>();

            sceneDecoration.SetDecorationCfg(decorationCfg);
            sceneDecoration.Init();
            m_decorations.Add(decorationCfg.Id, sceneDecoration);
            cb?.Invoke();
            ZalvaNor.Game.Game.Instance.GetModule<MerchandiseModule>().CreateAddMerchandiseRemind(true);
            ZalvaNor.Game.Game.Instance.GetModule<AudioModule>().PlaySound(3006, false);
        });
    }

    /// <summary>
    /// Returns null for ids that have not been placed yet, including those whose load is still
    /// pending.
    /// </summary>
    public SceneDecoration GetSceneDecoration(int id)
    {
        if (m_decorations.ContainsKey(id))
            return m_decorations[id];

        return null;
    }

    /// <summary>
    /// Returns the first placed decoration of the given Classtype in registry order, or null when
    /// none is placed.
    /// </summary>
    public SceneDecoration GetSceneDecorationByType(int type)
    {
        foreach (var item in m_decorations)
        {
            if(Singleton<MetaDataManager>.instance.Decoration_Map[item.Key].Classtype == type)
            {
                return item.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// The `as` cast yields null when no type-3 decoration is placed or its component is not a
    /// CounterDesk.
    /// </summary>
    public CounterDesk GetCounterDesk()
    {
        return GetSceneDecorationByType(3) as CounterDesk;
    }

    /// <summary>
    /// Forwards to every placed decoration, so each entry in the registry must still refer to a
    /// live component.
    /// </summary>
    public void DestroyStarFx()
    {
        foreach (var item in m_decorations)
        {
            item.Value.DestroyStarFx();
        }
    }

    #endregion
}
