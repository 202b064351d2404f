/// <summary>
/// 货币变化时的飘字设置，传给 BalanceModule.AddCurrency；不需要飘字时传 null
/// </summary>
public class FloatingWorldItemStruct
{
    /// <summary>
    /// 为 true 时在屏幕坐标处飘出 "+数值"（MN_FloatingWorldItem）
    /// </summary>
    public bool showFloatingWorldItem;
}
