/*
 * Detail view for one merchandise item. OnViewOpen reads the id from the window's user data,
 * caches its config and calls Init. Init hides the buy and owned controls, then either lists
 * unlock needs, price and the buy button for an unbought item, or shows useInfo for a bought one.
 * Bonus rows are added in both cases. Rows are cloned from inlineSprite, tracked in
 * createdAttributes and destroyed on close. OnClickBuy checks the prerequisite decoration, clout
 * and gold in order. A missing prerequisite opens "GoToDecorationPanel" with that decoration's id
 * instead of buying.
 */
using Ohayoo.RDCenter.uGUI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZalvaNor.Game
{
    public class RackItemPanel : UIViewBase
    {
        public Text itemName;
        public Text itemDesc;
        public Image itemIcon;
        public ItemAttribute inlineSprite;

        public RectTransform rectParent;
        public RectTransform addGroupParent;

        public Button buyBtn;
        public TMP_Text buyText;
        public TMP_Text differenceBuyText;

        public Image useInfo;

        /// <summary>
        /// 道具id
        /// </summary>
        private int itemId;
        private MerchandiseModule module;
        private ConfigToolGenerator.Item cfgData;

        /// <summary>
        /// Filled only by GetTextInLine and destroyed and cleared in OnViewClose, so reopening the
        /// view does not stack old rows.
        /// </summary>
        private List<ItemAttribute> createdAttributes = new List<ItemAttribute>();
        protected override void OnViewClose()
        {
            foreach (var attr in createdAttributes)
            {
                Destroy(attr.gameObject);
            }
            this.createdAttributes.Clear();
            // Clearing the sprite stops the previous item's icon from showing while the new
            // asynchronous load is pending.
            itemIcon.sprite = null;
        }

        protected override void OnViewOpen()
        {
            this.itemId = uiWindow.GetUserData().userID;
            module = Game.Instance.GetModule<MerchandiseModule>();
            // cfgData is read once here and used by every later method, OnClickBuy included, so it
            // must be set before Init runs.
            cfgData = module.GetItemCfgByID(this.itemId);
            this.Init();
        }

        void Init()
        {
            // Resetting first ensures only the controls for the item's current state stay visible.
            CloseAll();
            if (module.IsItemBuy(itemId))
            {
                ShowBuyed();
            }
            else 
            {
                ShowDemand();
                ShowCanBuy();
            }
            itemDesc.text = cfgData.Desc;
            itemName.text = "- " + cfgData.Name + " -";
            SetItemIcon.SetIconAsync(module.GetItemAtlas(false), cfgData.Icon, itemIcon);
            ShowAttribute();
            // Rebuilds the layout immediately so the rows added above are sized in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectParent);
        }

        void CloseAll()
        {
            useInfo.gameObject.SetActive(false);
            buyBtn.gameObject.SetActive(false);
            differenceBuyText.gameObject.SetActive(false);
        }

        void ShowAttribute()
        {
            // Adds up to four rows, for Clout, sale Price, OffLineAdd and OffLineMax, each only
            // when positive. addGroupParent is hidden when no row was made. Example: only Price 30
            // set gives one row.
            ItemAttribute attribute;
            string colorAndName = string.Empty;
            int Num = 0;
            if (cfgData.Clout > 0)
            {
                attribute = GetTextInLine(addGroupParent);
                colorAndName = OStringTable.GetString(StringKey.TID_CLOUT_ADD, cfgData.Clout.ToString());
                attribute.SetText(ItemAttributeEnum.Normal, colorAndName, ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorAddition));
                Num++;
            }
            if (cfgData.Price > 0)
            {
                attribute = GetTextInLine(addGroupParent);
                colorAndName = OStringTable.GetString(StringKey.TID_PRICE_SELL, cfgData.Price.ToString());
                attribute.SetText(ItemAttributeEnum.Normal, colorAndName, ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorAddition));
                Num++;
            }
            if (cfgData.OffLineAdd > 0)
            {
                attribute = GetTextInLine(addGroupParent);
                colorAndName = OStringTable.GetString(StringKey.TID_OFF_LINE_ADD, cfgData.OffLineAdd.ToString());
                attribute.SetText(ItemAttributeEnum.Normal, colorAndName, ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorAddition));
                Num++;
            }
            if (cfgData.OffLineMax > 0)
            {
                attribute = GetTextInLine(addGroupParent);
                colorAndName = OStringTable.GetString(StringKey.TID_OFF_LINE_MAX_ADD, cfgData.OffLineMax.ToString());
                attribute.SetText(ItemAttributeEnum.Normal, colorAndName, ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorAddition));
                Num++;
            }
            if (Num > 0)
            {
                addGroupParent.gameObject.SetActive(true);
            }
            else
            {
                addGroupParent.gameObject.SetActive(false);
            }
        }

        void ShowDemand()
        {
            // Adds the prerequisite row, checked with DecorationsModule.CheckIdBuy, and the clout
            // row, checked against eCT_Dentiment with the negated CloutNum. Each row is added only
            // when its config value is positive, and rectParent is hidden when neither is added.
            BalanceModule balanceModule= Game.Instance.GetModule<BalanceModule>();
            ItemAttribute attribute=null;
            string colorAndName = "";
            int Num = 0;
            if (cfgData.PreDecID > 0)
            {
                DecorationsModule decorationsModule = Game.Instance.GetModule<DecorationsModule>();
                attribute = GetTextInLine(rectParent);
                var CheckPrevious = decorationsModule.CheckIdBuy(cfgData.PreDecID);
                var preDecorationConfig = decorationsModule.GetDecorationFromConfigById(cfgData.PreDecID);
                colorAndName = OStringTable.GetString(StringKey.TID_PRE_DECORATION_ID, preDecorationConfig.Name);
                if (CheckPrevious)
                {
                    attribute.SetText(ItemAttributeEnum.Awarded, colorAndName, ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorUnLockConditions));
                }
                else
                {
                    attribute.SetText(ItemAttributeEnum.Notobtained, colorAndName, ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorLockConditions));
                }
                Num++;
            }
            if (cfgData.CloutNum > 0)
            {
                attribute = GetTextInLine(rectParent);
                colorAndName = OStringTable.GetString(StringKey.TID_CLOUT_ASK, cfgData.CloutNum.ToString());
                if (balanceModule.CheckCurrency(BalanceModule.ECurrencyType.eCT_Dentiment, -cfgData.CloutNum).Key)
                {
                    attribute.SetText(ItemAttributeEnum.Awarded, colorAndName, ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorUnLockConditions));
                }
                else
                {
                    attribute.SetText(ItemAttributeEnum.Notobtained, colorAndName, ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorLockConditions));
                }
                Num++;
            }
            if (Num > 0)
            {
                rectParent.gameObject.SetActive(true);
            }
            else
            {
                rectParent.gameObject.SetActive(false);
            }
            // The >= 0 test includes a price of 0, so a free item still gets price text and the
            // currency check. A negative MoneyNum skips this block and leaves buyText unchanged.
            if (cfgData.MoneyNum >= 0)
            {
                colorAndName = string.Format("<size=55><sprite name=\"ui_global_currency_0\"></size>{0}", cfgData.MoneyNum);
                buyText.text = colorAndName;
                // The negated price is passed in. result.Key decides whether the not-enough text
                // appears, and result.Value is formatted into it.
                var result = balanceModule.CheckCurrency(BalanceModule.ECurrencyType.eCT_Gold, -cfgData.MoneyNum);
                if (result.Key)
                {
                    differenceBuyText.gameObject.SetActive(false);
                }
                else
                {
                    differenceBuyText.gameObject.SetActive(true);
                    differenceBuyText.text = OStringTable.GetString(StringKey.TID_MONEY_NOT_ENOUGH, result.Value.ToString());
                }
            }
        }

        void ShowCanBuy()
        {
            buyBtn.gameObject.SetActive(true);
        }

        void ShowBuyed()
        {
            // A bought item hides the buy button and shows useInfo instead.
            buyBtn.gameObject.SetActive(false);
            useInfo.gameObject.SetActive(true);
        }

        /// <summary>
        /// 创建一条属性
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        private ItemAttribute GetTextInLine(RectTransform parent)
        {
            // Each call clones the template under the given parent, activates the clone and
            // records it for destruction in OnViewClose.
            var attribute = Instantiate(inlineSprite, parent);
            attribute.gameObject.SetActive(true);
            if (attribute)
            {
                createdAttributes.Add(attribute);
            }
            return attribute;
        }
        public void CloseView()
        {
            uiWindow.CloseMyself();
        }

        //购买
        public void OnClickBuy()
        {

            // The prerequisite is checked only when PreDecID is positive. If its decoration config
            // exists, the purchase sound plays and "GoToDecorationPanel" opens with the decoration
            // id and this window's asset key in its user data; otherwise a tip shows the raw id.
            // Clout is checked next through module.CheckClout, then gold through CheckCurrency
            // with the negated price. If BuyItem returns false, nothing visible happens.
            BalanceModule balanceModule = Game.Instance.GetModule<BalanceModule>();
            DecorationsModule decorationsModule = Game.Instance.GetModule<DecorationsModule>();

            if (cfgData.PreDecID > 0 && !decorationsModule.CheckIdBuy(this.cfgData.PreDecID))
            {
                var pre=decorationsModule.GetDecorationFromConfigById(this.cfgData.PreDecID);
                if (pre!=null)
                {
                    OnBuySuc();
                    UIWindow decorationShop = OhayooUGUI.GetOrOpenPanelUIWindow("GoToDecorationPanel", "Normal");
                    decorationShop.GetUserData().userID=this.cfgData.PreDecID;
                    decorationShop.GetUserData().userString = uiWindow.assetKey;
                }
                else
                {
                    TopTip.ShowSysTip(OStringTable.GetString(StringKey.TID_DECORATION_LOCKED, this.cfgData.PreDecID.ToString()));
                }
                
            }
            else if (!this.module.CheckClout(this.itemId))
            {
                TopTip.ShowSysTip(OStringTable.GetString(StringKey.TID_CLOUT_NOT_ENOUGH_TIPS));
                OnBuyFail();
            }
            else if (!balanceModule.CheckCurrency(BalanceModule.ECurrencyType.eCT_Gold, -cfgData.MoneyNum).Key)
            {
                TopTip.ShowSysTip(OStringTable.GetString(StringKey.TID_MONEY_NOT_ENOUGH_TIPS));
                OnBuyFail();
            }
            else if (module.BuyItem(this.itemId))
            {
                OnBuySuc();
                CloseView();
                // After a purchase, both this view and the "RackPanel" window in the "Normal"
                // layer are closed.
                UIWindow shop = UIRoot.Instance.GetUIWindowInLayer("RackPanel", -1, "Normal");
                UIRoot.Instance.CloseUIWindow(shop);
            }
            
        }
        void OnBuyFail()
        {
            AudioModule audioModule = Game.Instance.GetModule<AudioModule>();
            // OnBuyFail and OnBuySuc differ only in the sound id they play.
            audioModule.PlaySound(3008, false, false);
        }
        void OnBuySuc()
        {
            AudioModule audioModule = Game.Instance.GetModule<AudioModule>();
            audioModule.PlaySound(3003, false, false);
        }
    }
}
