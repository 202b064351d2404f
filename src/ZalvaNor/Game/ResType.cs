namespace ZalvaNor.Game
{
    /// <summary>
    /// AddLead.Type: what TypeParam names.
    /// </summary>
    public enum ResType
    {
        /// <summary>
        /// 商品，TypeParam 是 Item 的 Id
        /// </summary>
        eRT_Item = 1,
        /// <summary>
        /// 装饰物，TypeParam 是 Decoration 的 Id
        /// </summary>
        eRT_Decoration = 2,
    }
}
