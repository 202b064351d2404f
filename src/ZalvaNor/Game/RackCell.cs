/*
 * One merchandise slot on a rack. SetID stores the item id and owning RackPanel, renames the
 * GameObject to the id, caches MerchandiseModule once and calls UpdateDataToUI. UpdateDataToUI
 * shows a locked silhouette, a price, or a bought marker, then starts an asynchronous icon load
 * whose callback scales the icon to 0.9. OnItemClick opens "RackItemPanel" for unlocked items and
 * otherwise shows a tip about the previous item.
 */
using Ohayoo.RDCenter.uGUI;
using Ohayoo.ResourceManagement;
using UnityEngine;
using UnityEngine.UI;

namespace ZalvaNor.Game
{
    public class RackCell : MonoBehaviour
    {
        //不可用显示对象
        public GameObject Lock;
        //可用显示对象
        public GameObject Unlocked;
        //买到了显示对象
        public GameObject UnlockIcon;

        //当前格子物品id
        private int m_id;

        //解锁显示图标
        public Image Icon;
        //物品名字
        public Text Name;
        //物品价格
        public TMPro.TMP_Text Price;

        public Color silhouetteColor;
        //架子
        public RackPanel Rack;

        //当前模组 用于获取道具数据
        private MerchandiseModule m_merchandiseModule;

        public Material silhouette;
        /// <summary>
        /// 初始化这个cell
        /// </summary>
        /// <param name="id"></param>
        public void SetID(int id,RackPanel rack)
        {
            // The GameObject is renamed to the id; for example, id 1203 becomes "1203".
            this.name = id.ToString();
            Rack = rack;
            m_id = id;
            if (m_merchandiseModule == null)
            {
                m_merchandiseModule = Game.Instance.GetModule<MerchandiseModule>();
            }
            // The colour is reset here because the locked path tints the icon with silhouetteColor
            // and the unlocked path never restores it.
            Icon.color = Color.white;
            UpdateDataToUI();
        }

        private void UpdateDataToUI() 
        {
            var config = m_merchandiseModule.GetItemCfgByID(m_id);
            // For an id with no config, the method returns before touching any visuals or loading
            // an icon, so the cell keeps what it showed before.
            if (config == null)
            {
                return;
            }
            if (m_merchandiseModule.IsItemUnlock(m_id))
            {
                Icon.material = null;
                Name.text = config.Name;
                Unlocked.gameObject.SetActive(true);
                Lock.gameObject.SetActive(false);
                // A bought item shows UnlockIcon and hides the price. An unbought one shows
                // MoneyNum after the inline sprite.
                if (m_merchandiseModule.IsItemBuy(m_id))
                {
                    UnlockIcon.gameObject.SetActive(true);
                    Price.gameObject.SetActive(false);
                }
                else
                {
                    Price.gameObject.SetActive(true);
                    UnlockIcon.gameObject.SetActive(false);
                    Price.text = string.Format("<size=40><sprite name=\"ui_global_currency_0\"></size>{0}", config.MoneyNum.ToString());

                }
            }
            else
            {
                Name.text = "???";
                Icon.color = silhouetteColor;
                Icon.material = silhouette;
                Unlocked.gameObject.SetActive(false);
                Lock.gameObject.SetActive(true);
            }

            // The icon is loaded in every state, and locked items keep the silhouette material set
            // above. OnLoadFinish runs after loading completes.
            SetItemIcon.SetIconAsync(m_merchandiseModule.GetItemAtlas(true), config.Icon, Icon, true, true, OnLoadFinish);
        }

        private void OnLoadFinish()
        {
            Icon.transform.localScale = new Vector3(0.9f, 0.9f, 1);
        }
        /// <summary>
        /// 点击物品
        /// </summary>
        public void OnItemClick()
        {
            var  config= m_merchandiseModule.GetItemCfgByID(m_id);
            if (config==null)
            {
                return;
            }
            if (m_merchandiseModule.IsItemUnlock(m_id))
            {
                UIWindow shop = OhayooUGUI.GetOrOpenPanelUIWindow("RackItemPanel", "Normal");
                shop.GetUserData().userID=this.m_id;
            }
            else
            {
                
                // For a locked item, the tip names the previous item when that item is unlocked
                // and is generic otherwise.
                int preId = m_merchandiseModule.GetPreItemById(m_id);
                if (m_merchandiseModule.IsItemUnlock(preId))
                {
                    var preConfig = m_merchandiseModule.GetItemCfgByID(preId);
                    TopTip.ShowSysTip(OStringTable.GetString(StringKey.TID_DECORATION_LOCKED_2, preConfig.Name));
                }
                else
                {
                    TopTip.ShowSysTip(OStringTable.GetString(StringKey.TID_NEXT_NOT_UNLOCK_2));
                }
            }
        }
    }
}
