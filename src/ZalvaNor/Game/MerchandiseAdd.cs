/*
 * A clickable slot that holds either an item id or a decoration id; each setter zeroes the other
 * one. A click opens RackItemPanel for a positive item id, otherwise DecorationItemShow for a
 * positive decoration id. It then always reports the click to BIHelper with the public id.
 */
using Ohayoo.RDCenter.uGUI;
using UnityEngine;

namespace ZalvaNor.Game
{
    public class MerchandiseAdd : SceneObject
    {
        int m_itemId = 0;

        int m_decorationId = 0;

        public int id;

        public void SetItem(int itemId)
        {
            m_itemId = itemId;
            m_decorationId = 0;
        }

        public void SetDecoration(int decorationId)
        {
            m_decorationId = decorationId;
            m_itemId = 0;
        }

        public override void OnClick(Vector2 pos)
        {
            base.OnClick(pos);
            // If both ids are 0, as they are at the start, no panel opens, but the click is still
            // reported.
            if (m_itemId > 0)
            {
                var rackItemPanel = OhayooUGUI.GetOrOpenPanelUIWindow("RackItemPanel", "Normal").GetUserData("_", true);
                rackItemPanel.userID = m_itemId;
            }
            else if (m_decorationId > 0)
            {
                var decorationShowPanel = OhayooUGUI.GetOrOpenPanelUIWindow("DecorationItemShow", "Normal").GetUserData("_", true);
                decorationShowPanel.userID = m_decorationId;
            }



            BIHelper.instance.OnButtonClick("加号按钮", id);
        }
    }
}
