/*
 * Shows the name, description, price and popularity of one merchandise item and lets the player
 * buy its unlock with gold. ShowPanel stores the id, fetches the merchandise module on first use,
 * fills the UI and activates the panel. OnUnlockBtnClick reads the same id, deducts the price,
 * unlocks the item and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZalvaNor
{
    namespace Game
    {
        public class RackUnlockPanel : MonoBehaviour
        {
            public Text Name;
            public Text Desc;
            public Image Icon;
            public Text Price;
 		    public GameObject[] FireIcons;

            int m_id;
            MerchandiseModule m_merchandiseModule;

            public void ShowPanel(int id)
            {
                if (m_merchandiseModule == null)
                {
                    m_merchandiseModule = Game.Instance.GetModule<MerchandiseModule>();
                }
                m_id = id;
                UpdateDataToUI();

                this.gameObject.SetActive(true);
            }

            public void HidePanel()
            {
                m_id = 0;
                this.gameObject.SetActive(false);
            }

            public void OnUnlockBtnClick()
            {
                var cfg = m_merchandiseModule.GetItemCfgByID(m_id);
                // An id with no config leaves gold and unlock state untouched.
                if (cfg == null)
                {
                    return;
                }
                var currency = Game.Instance.GetModule<BalanceModule>().GetCurrency(BalanceModule.ECurrencyType.eCT_Gold);
                // The purchase only goes through when gold covers the full price; for example, 80
                // gold against a price of 100 returns with nothing changed.
                if (currency < cfg.MoneyNum)
                {
                    return;
                }

                // The price is taken as a negative add before the unlock, and the panel hides
                // afterwards.
                Game.Instance.GetModule<BalanceModule>().AddCurrency(BalanceModule.ECurrencyType.eCT_Gold, -cfg.MoneyNum,true);
                m_merchandiseModule.UnlockItem(m_id);
                HidePanel();
            }

            void UpdateDataToUI()
            {
                var cfg = m_merchandiseModule.GetItemCfgByID(m_id);
                if(cfg == null)
                {
                    return;
                }
                Name.text = cfg.Name;
                Desc.text = cfg.Desc;
                Price.text = string.Format("¥{0} 上架", cfg.MoneyNum);
                SetItemIcon.SetItemIconAsync(cfg.Icon, Icon);
                 for (int i = 0; i < FireIcons.Length; ++i)
                {
                    // Lights the first Popular icons: Popular 3 with five icons shows indexes 0–2
                    // and hides 3–4.
                    FireIcons[i].SetActive( i < cfg.Popular);
                }
            }
        }
    }
}
