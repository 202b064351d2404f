using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 顶栏上的一种货币：显示当前数值；收到飞币消息时从来源处飞金币到图标，落地后刷新数值。
/// </summary>
public class BalanceItem : MonoBehaviour
{
    public BalanceModule.ECurrencyType currencyType;
    public Text countText;

    /// <summary>
    /// 飞币动画模板
    /// </summary>
    public FlyToBalance flyToBalancePrefab;

    /// <summary>
    /// 飞币终点（货币图标），不填时飞到本物体
    /// </summary>
    public Transform flyTarget;

    /// <summary>
    /// 飞币动画的父节点，由 BalancePanel 打开时设置
    /// </summary>
    public Transform flyToBalanceParent;

    private void OnEnable()
    {
        Messenger.AddListener<BalanceModule.ECurrencyType>("MN_BALANCE_refreshToShow", OnRefreshToShow);
        Messenger.AddListener<BalanceModule.ECurrencyType, Vector2, int>("MN_Balance_animationUIShow", OnAnimationUIShow);
        RefreshCount();
    }

    private void OnDisable()
    {
        Messenger.RemoveListener<BalanceModule.ECurrencyType>("MN_BALANCE_refreshToShow", OnRefreshToShow);
        Messenger.RemoveListener<BalanceModule.ECurrencyType, Vector2, int>("MN_Balance_animationUIShow", OnAnimationUIShow);
    }

    private void OnRefreshToShow(BalanceModule.ECurrencyType type)
    {
        if (type == currencyType)
        {
            RefreshCount();
        }
    }

    /// <summary>
    /// screenPos is where the coins start. Without a template or a parent the number is only
    /// refreshed.
    /// </summary>
    private void OnAnimationUIShow(BalanceModule.ECurrencyType type, Vector2 screenPos, int param)
    {
        if (type != currencyType)
        {
            return;
        }

        if (flyToBalancePrefab == null || flyToBalanceParent == null)
        {
            RefreshCount();
            return;
        }

        var uiCamera = gameObject.GetComponentInParent<Canvas>().worldCamera;
        var fly = Instantiate<FlyToBalance>(flyToBalancePrefab, flyToBalanceParent);
        fly.gameObject.SetActive(true);

        // FlyToBalance scatters its copies around its own position, so it is placed at the start
        // point first.
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(flyToBalanceParent as RectTransform, screenPos,
            uiCamera, out localPos);
        RectTransform flyRect = fly.transform as RectTransform;
        flyRect.anchoredPosition = localPos;

        var target = flyTarget != null ? flyTarget : transform;
        Vector2 targetScreenPos = RectTransformUtility.WorldToScreenPoint(uiCamera, target.position);
        // Init must run in the frame the object is created, or FlyToBalance destroys itself.
        fly.Init(targetScreenPos, RefreshCount);
    }

    private void RefreshCount()
    {
        var balanceModule = ZalvaNor.Game.Game.Instance.GetModule<BalanceModule>();
        countText.text = balanceModule.GetCurrency(currencyType).ToString();
    }
}
