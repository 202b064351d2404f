using System;

namespace ZalvaNor.Game
{
    /// <summary>
    /// 店外（发传单招揽顾客）。店外没有单独的场景，进入后执行回调就回到店内。
    /// </summary>
    public class OutsideShopModule : GameModuleBase
    {
        private bool m_isOutsideShop = false;

        /// <summary>
        /// 是否在店外；在店外时不能再次招揽，也不开始新手引导
        /// </summary>
        public bool IsOutsideShop => m_isOutsideShop;

        /// <summary>
        /// The callback runs exactly once, outside the shop, and the player is back in the shop
        /// when this returns.
        /// </summary>
        public void EnterOutsideShop(Action onEnter)
        {
            m_isOutsideShop = true;
            onEnter?.Invoke();
            m_isOutsideShop = false;
        }
    }
}
