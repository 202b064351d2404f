/*
 * A clickable scene object for dropped cash: SetCashData stores its CashData and moves the object
 * to the drop position, and a click collects it through BalanceModule.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// 现金物体
    /// </summary>
    public class Cash : SceneObject
    {
        private CashData m_data;
        public CashData data => m_data;

        public  SpriteRenderer sr;

        private void Awake()
        {
            sr = GetComponentInChildren<SpriteRenderer>();
        }

        /// <summary>
        /// 初始化物体
        /// </summary>
        /// <param name="data"></param>
        public void SetCashData(CashData data)
        {
            m_data = data;
            Refresh();
        }

        /// <summary>
        /// Null data leaves the position unchanged.
        /// </summary>
        private void Refresh()
        {
            if (m_data != null)
            {
                transform.position = m_data.pos;
            }
        }

        //点击获得金币
        public override void OnClick(Vector2 pos)
        {
            // Clicks only count while the current tutorial is "tutorial_BuyItem"; the cash is then
            // passed to BalanceModule as a one-item list along with the click point.
            if (Game.Instance.GetModule<TutorialModule>().CurrentTutorial == "tutorial_BuyItem")
            {
                base.OnClick(pos);
                Game.Instance.GetModule<BalanceModule>()
                    .CollectCashObject(new System.Collections.Generic.List<Cash>() { this }, true, pos.x, pos.y);
            }
        }
    }
}
