using System;
using System.Collections.Generic;
using Game.Framework;
using UnityEngine;
using ZalvaNor.Game;

/// <summary>
/// 货币管理：金币、人望、离线收益和离线上限，以及柜台上还没收取的现金。
/// 数值、累计获得的金币和未收取的现金都存在 ZBS.PPE 里，启动时恢复。
/// </summary>
public class BalanceModule : GameModuleBase
{
    /// <summary>
    /// Values are explicit: CashData saves the type and analytics report it as a number.
    /// </summary>
    public enum ECurrencyType
    {
        /// <summary>
        /// 金币
        /// </summary>
        eCT_Gold = 0,

        /// <summary>
        /// 人望
        /// </summary>
        eCT_Dentiment = 1,

        /// <summary>
        /// 离线收益（每分钟金币）
        /// </summary>
        eCT_OfflineEff = 2,

        /// <summary>
        /// 离线收益上限
        /// </summary>
        eCT_OfflineUpperLimit = 3,
    }

    // 现金预制体路径
    public const string CASH_PREFAB_PATH = "ABAsset/MainScene/Prefab/Cash.prefab";

    private const string ALL_GOLD_KEY = nameof(BalanceModule) + "_AllGold";
    private const string CASH_KEY = nameof(BalanceModule) + "_Cash";

    private Dictionary<ECurrencyType, int> m_currency = new Dictionary<ECurrencyType, int>();

    /// <summary>
    /// 场景中还没收取的现金，收取后移除
    /// </summary>
    private List<CashData> m_cashData = new List<CashData>();
    private GameObject m_cashPrefab;
    private Transform m_cashContainer;

    private int m_allGold;

    /// <summary>
    /// 累计获得的金币（只加不减），随存档保存
    /// </summary>
    public int AllGold => m_allGold;

    public override void Init()
    {
        base.Init();
        foreach (ECurrencyType type in Enum.GetValues(typeof(ECurrencyType)))
        {
            m_currency[type] = ZBS.PPE.GetInt(GetCurrencyKey(type), 0);
        }
        m_allGold = ZBS.PPE.GetInt(ALL_GOLD_KEY, 0);

        // A missing or wrongly typed entry comes back as null, so an empty list is used instead.
        m_cashData = ZBS.PPE.GetObject(CASH_KEY) as List<CashData>;
        if (m_cashData == null)
        {
            m_cashData = new List<CashData>();
        }
    }

    public override void Inited()
    {
        base.Inited();
        // 重新生成上次没有收取的现金
        foreach (var data in m_cashData)
        {
            CreateCashObject(data);
        }
    }

    private static string GetCurrencyKey(ECurrencyType type)
    {
        return nameof(BalanceModule) + "_" + type;
    }

    public int GetCurrency(ECurrencyType type)
    {
        int value;
        if (m_currency.TryGetValue(type, out value))
        {
            return value;
        }
        return 0;
    }

    /// <summary>
    /// Key: whether the balance stays at 0 or above after delta (a cost is passed negated).
    /// Value: the shortfall, e.g. 30 gold and delta -100 give (false, 70).
    /// </summary>
    public KeyValuePair<bool, int> CheckCurrency(ECurrencyType type, int delta)
    {
        int left = GetCurrency(type) + delta;
        return new KeyValuePair<bool, int>(left >= 0, -left);
    }

    /// <summary>
    /// 修改货币数值。余额会变成负数时不做任何修改，返回 false。
    /// </summary>
    /// <param name="refreshShow">立即刷新界面上的数值；false 时由之后的 ShowBalanceAnimation 刷新</param>
    /// <param name="showAnimation">从屏幕坐标 (screenX, screenY) 飞金币到顶栏，落地后刷新数值</param>
    /// <param name="floating">不为 null 且 showFloatingWorldItem 为 true 时在屏幕坐标处飘字</param>
    /// <param name="reason">数据上报的原因</param>
    /// <param name="reasonParam">数据上报的原因参数</param>
    public bool AddCurrency(ECurrencyType type, int value, bool refreshShow = true, bool showAnimation = false,
        float screenX = 0f, float screenY = 0f, FloatingWorldItemStruct floating = null, string reason = "",
        string reasonParam = "")
    {
        int current = GetCurrency(type);
        if (current + value < 0)
        {
            return false;
        }

        int left = current + value;
        m_currency[type] = left;
        ZBS.PPE.SetInt(GetCurrencyKey(type), left);

        if (type == ECurrencyType.eCT_Gold && value > 0)
        {
            m_allGold += value;
            ZBS.PPE.SetInt(ALL_GOLD_KEY, m_allGold);
        }

        var screenPos = new Vector2(screenX, screenY);
        if (floating != null && floating.showFloatingWorldItem)
        {
            Messenger.Broadcast("MN_FloatingWorldItem", value, false, screenPos);
        }

        if (showAnimation)
        {
            ShowBalanceAnimation(type, screenPos);
        }
        else if (refreshShow)
        {
            Messenger.Broadcast("MN_BALANCE_refreshToShow", type);
        }

        // 金币人望变化都要上报；addorreduce: 0 增加，1 减少
        if (value != 0 && (type == ECurrencyType.eCT_Gold || type == ECurrencyType.eCT_Dentiment))
        {
            BIHelper.instance.RewardMoneyflow((int)type, value > 0 ? 0 : 1, Mathf.Abs(value), left, reason, reasonParam);
        }

        return true;
    }

    /// <summary>
    /// 每分钟离线收益：离线收益加上 "OffLineBaseAdd"，与记账本的每分钟收益相同
    /// </summary>
    public int GetCurrencyOfflineEff()
    {
        return GetCurrency(ECurrencyType.eCT_OfflineEff) + OConstTable.GetConst("OffLineBaseAdd");
    }

    /// <summary>
    /// 顶栏对应的货币从屏幕坐标飞金币，落地后刷新数值
    /// </summary>
    public void ShowBalanceAnimation(ECurrencyType type, Vector2 screenPos, int param = -1)
    {
        Messenger.Broadcast("MN_Balance_animationUIShow", type, screenPos, param);
    }

    #region 现金

    /// <summary>
    /// 生成现金物体并记录，直到被收取。npcType: 0 普通顾客，1 富豪。预制体加载失败时返回 null。
    /// </summary>
    public Cash GenCashObject(ECurrencyType type, int amount, Vector3 pos, int npcType, int npcId)
    {
        CashData data = new CashData();
        data.type = type;
        data.amount = amount;
        data.pos = pos;
        data.npcType = npcType;
        data.npcId = npcId;

        Cash cash = CreateCashObject(data);
        if (cash == null)
        {
            return null;
        }

        m_cashData.Add(data);
        ZBS.PPE.SetObject(CASH_KEY, m_cashData);
        return cash;
    }

    private Cash CreateCashObject(CashData data)
    {
        if (m_cashPrefab == null)
        {
            m_cashPrefab = AssetLoaderUtil.LoadAsset<GameObject>(CASH_PREFAB_PATH);
            if (m_cashPrefab == null)
            {
                Debug.LogError("[BalanceModule] 现金预制体加载失败: " + CASH_PREFAB_PATH);
                return null;
            }
        }

        // 现金放在场景的现金容器下，场景里没有容器时放在根节点
        if (m_cashContainer == null)
        {
            var containers = GameObject.FindObjectsOfType<CashContainer>();
            if (containers.Length > 0)
            {
                m_cashContainer = containers[0].transform;
            }
        }

        GameObject go = GameObject.Instantiate(m_cashPrefab);
        if (m_cashContainer != null)
        {
            go.transform.parent = m_cashContainer;
        }
        go.SetActive(true);

        var cash = go.GetComponent<Cash>();
        if (cash == null)
            cash = go.AddComponent<Cash>();
        cash.SetCashData(data);
        return cash;
    }

    /// <summary>
    /// 收取现金：每张还没收取的现金加到余额里并销毁。showAnimation 时从屏幕坐标飞金币。
    /// </summary>
    public void CollectCashObject(List<Cash> cashes, bool showAnimation, float screenX, float screenY)
    {
        List<ECurrencyType> collectedTypes = new List<ECurrencyType>();
        foreach (var cash in cashes)
        {
            // Destroyed notes, and notes already collected earlier in this frame, are skipped.
            if (cash == null || cash.data == null || !m_cashData.Contains(cash.data))
            {
                continue;
            }

            m_cashData.Remove(cash.data);
            AddCurrency(cash.data.type, cash.data.amount, false, false, screenX, screenY, null, "顾客付款", cash.data.npcId.ToString());
            if (!collectedTypes.Contains(cash.data.type))
            {
                collectedTypes.Add(cash.data.type);
            }
            GameObject.Destroy(cash.gameObject);
        }

        if (collectedTypes.Count == 0)
        {
            return;
        }

        ZBS.PPE.SetObject(CASH_KEY, m_cashData);

        // One animation per currency, however many notes were picked up.
        var screenPos = new Vector2(screenX, screenY);
        foreach (var type in collectedTypes)
        {
            if (showAnimation)
            {
                ShowBalanceAnimation(type, screenPos);
            }
            else
            {
                Messenger.Broadcast("MN_BALANCE_refreshToShow", type);
            }
        }
    }

    #endregion
}
