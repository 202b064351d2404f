/*
 * Detail view for one decoration. OnViewOpen reads the id from the window's user data, and Init
 * fills the name, description and icon. Init then hides every bottom control and both attribute
 * groups, shows buy or use controls by state, and lists unlock needs and bonuses as ItemAttribute
 * rows cloned from inlineSprite. Each row is tracked in createdAttributes and destroyed in
 * OnViewClose, so reopening the view starts empty. OnClickBuy checks prerequisite, clout and money
 * in that order before BuyDecoration. On success, as in OnClickUse, it closes this view and the
 * "RackPanel" window.
 */
using Ohayoo.RDCenter.uGUI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static BalanceModule;
using static DecorationsModule;

namespace ZalvaNor.Game
{
    public class DecorationShow : UIViewBase
    {
        public Text itemName;
        public Image itemicon;
        public Text itemDesc;

        public ItemAttribute inlineSprite;

        public RectTransform parentGroup;
        public RectTransform needGroup;
       
        public RectTransform addtionGroup;

        [Space(20)]
        public UnityEngine.UI.Button buyButton;
        public TMP_Text buyText;
        public TMP_Text differenceBuyText;

        public Button useButton;
        public Image useInfo;
        public Text useText;
        
        public GameObject dontUseInfo;

        /// <summary>
        /// 道具id
        /// </summary>
        private int itemId;
        private DecorationsModule module;
        private DecorationData data;
        private ConfigToolGenerator.Decoration cfgData;
        /// <summary>
        /// Filled only by GetTextInLine and emptied in OnViewClose, so rows from an earlier item
        /// never remain under needGroup or addtionGroup.
        /// </summary>
        private List<ItemAttribute> createdAttributes=new List<ItemAttribute>();

        protected override void OnViewClose()
        {
            foreach(var attr in createdAttributes)
            {
                Destroy(attr.gameObject);
            }
            this.createdAttributes.Clear();
            // Clearing the sprite stops the previous item's icon from showing while the next
            // asynchronous load is pending.
            itemicon.sprite = null;
        }

        protected override void OnViewOpen()
        {
            this.itemId = uiWindow.GetUserData().userID;
            module = Game.Instance.GetModule<DecorationsModule>();
            this.Init();
        }

        void Init()
        {
            data = module.GetDecorationDataById(this.itemId);
            cfgData = module.GetDecorationFromConfigById(this.itemId);
            // The name is framed as "- Name -".
            itemName.text = "- " + cfgData.Name + " -";
            itemDesc.text = cfgData.Desc;
           
            // Everything is switched off before the state switch, so only controls for the current
            // state end up visible. A locked item shows neither buy nor use controls.
            CloseAllBottom();
            needGroup.gameObject.SetActive(false);
            addtionGroup.gameObject.SetActive(false);
            SetItemIcon.SetIconAsync(module.GetItemAtlas(false), cfgData.IconPic, itemicon);
            switch (data.decorationState)
            {
                case DecorationState.UnLock:
                    ShowUnLock();
                    break;
                case DecorationState.HaveBuy:
                    ShowHaveBuy();
                    break;
                case DecorationState.Lock:
                    break;
                default:
                    break;
            }
            // Bonus rows are listed for every state.
            ShowAddition();
            // ShowUnLock and ShowAddition have already rebuilt their own groups. Rebuilding the
            // parent afterwards applies their new sizes in this frame rather than the next.
            LayoutRebuilder.ForceRebuildLayoutImmediate(parentGroup);
        }

        void CloseAllBottom()
        {
            buyButton.gameObject.SetActive(false);
            useButton.gameObject.SetActive(false);
            useInfo.gameObject.SetActive(false);
            differenceBuyText.gameObject.SetActive(false);
            dontUseInfo.gameObject.SetActive(false);
        }

        void ShowHaveBuy()
        {
            // For an owned item, useInfo appears when it is in use. Otherwise dontUseInfo appears
            // when IsChange is 0, and the use button with the change text appears in any other
            // case.
            if (data.inUse)
            {
                useInfo.gameObject.SetActive(true);
            }
            else
            {
                if (cfgData.IsChange == 0)
                {
                    dontUseInfo.gameObject.SetActive(true);
                }
                else
                {
                    useButton.gameObject.SetActive(true);
                    useText.text = OStringTable.GetString(StringKey.TID_TO_CHANGE);
                }
            }
        }

        void ShowUnLock()
        {
            // The map pairs each DecorationUnlockNeed with whether it is met. A met need gets an
            // Awarded row in the unlock-conditions colour, and an unmet one gets a Notobtained row
            // in the lock-conditions colour.
            var dic= module.CheckCanBuyDecoration(this.itemId, false);
            buyButton.gameObject.SetActive(true);
            int Num = 0;
            foreach (var item in dic)
            {
                ItemAttribute attribute = null;
                string colorAndName = "";
                switch (item.Key)
                {
                    // Clout and prerequisite rows are added only when their config value is
                    // positive. Num counts these rows so needGroup can be hidden when none were
                    // added.
                    case DecorationUnlockNeed.CloutNum:
                        if (cfgData.CloutNum > 0)
                        {
                            attribute = GetTextInLine(needGroup);
                            colorAndName = OStringTable.GetString(StringKey.TID_CLOUT_ASK, cfgData.CloutNum.ToString());
                            if (item.Value)
                            {
                                attribute.SetText(ItemAttributeEnum.Awarded,colorAndName,ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorUnLockConditions));
                            }
                            else
                            {
                                attribute.SetText(ItemAttributeEnum.Notobtained, colorAndName, ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorLockConditions));
                            }
                            Num++;
                        }
                        break;
                    case DecorationUnlockNeed.PreDecID:
                        if (cfgData.PreDecID>0)
                        {
                            attribute = GetTextInLine(needGroup);
                            var preDecorationConfig=module.GetDecorationFromConfigById(cfgData.PreDecID);
                            colorAndName = OStringTable.GetString(StringKey.TID_PRE_DECORATION_ID, preDecorationConfig.Name);
                            if (item.Value)
                            {
                                attribute.SetText(ItemAttributeEnum.Awarded, colorAndName, ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorUnLockConditions));
                            }
                            else
                            {
                                attribute.SetText(ItemAttributeEnum.Notobtained, colorAndName, ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorLockConditions));
                            }
                            Num++;
                        }
                        break;
                    // The unlock price goes on the buy button instead of into a row, so it does
                    // not count toward Num. CheckCurrency is given the negated price; result.Key
                    // decides whether the not-enough text appears, and result.Value is formatted
                    // into it.
                    case DecorationUnlockNeed.UnlockNum:
                        colorAndName = string.Format("<size=55><sprite name=\"ui_global_currency_0\"></size>{0}", cfgData.UnlockNum);
                        buyText.text = colorAndName;
                        var result = Game.Instance.GetModule<BalanceModule>().CheckCurrency(ECurrencyType.eCT_Gold, -cfgData.UnlockNum);
                        if (result.Key)
                        {
                            differenceBuyText.gameObject.SetActive(false);
                        }
                        else
                        {
                            differenceBuyText.gameObject.SetActive(true);
                            differenceBuyText.text = OStringTable.GetString(StringKey.TID_MONEY_NOT_ENOUGH, result.Value.ToString());
                        }

                        break;
                    default:
                        break;
                }
            }
            if (Num == 0)
            {
                needGroup.gameObject.SetActive(false);
            }
            else
            {
                needGroup.gameObject.SetActive(true);
            }
            // Rebuilds needGroup at once so its height is correct before the parent group is
            // rebuilt in Init.
            LayoutRebuilder.ForceRebuildLayoutImmediate(needGroup);
        }

        void ShowAddition()
        {
            // Adds one row for each positive bonus among Clout, OffLineAdd and OffLineMax.
            // Example: Clout 5, OffLineAdd 0 and OffLineMax 10 give two rows, and addtionGroup is
            // shown.
            ItemAttribute attribute;
            string colorAndName = string.Empty;
            int Num = 0;
            if(cfgData.Clout > 0)
            {
                attribute = GetTextInLine(addtionGroup);
                colorAndName = OStringTable.GetString(StringKey.TID_CLOUT_ADD, cfgData.Clout.ToString());
                attribute.SetText(ItemAttributeEnum.Normal, colorAndName, ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorAddition));
                Num++;
            }
            if (cfgData.OffLineAdd > 0)
            {
                attribute = GetTextInLine(addtionGroup);
                colorAndName = OStringTable.GetString(StringKey.TID_OFF_LINE_ADD, cfgData.OffLineAdd.ToString());
                attribute.SetText(ItemAttributeEnum.Normal, colorAndName, ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorAddition));
                Num++;
            }
            if (cfgData.OffLineMax > 0)
            {
                attribute = GetTextInLine(addtionGroup);
                colorAndName = OStringTable.GetString(StringKey.TID_OFF_LINE_MAX_ADD, cfgData.OffLineMax.ToString());
                attribute.SetText(ItemAttributeEnum.Normal, colorAndName, ColorUtil.GetColorFromHexadecimal(ItemAttributeColor.colorAddition));
                Num++;
            }

            if (Num == 0)
            {
                addtionGroup.gameObject.SetActive(false);
            }
            else
            {
                addtionGroup.gameObject.SetActive(true);
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(addtionGroup);
        }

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
            // The checks run in order: prerequisite, clout, money, then the purchase itself. The
            // first failed check shows its tip and stops. If BuyDecoration returns false, nothing
            // visible happens.
            module = Game.Instance.GetModule<DecorationsModule>();
            var currentData = module.GetDecorationFromConfigById(this.itemId);
            if (!module.CheckPreId(this.itemId))
            {
                var pre=module.GetDecorationFromConfigById(currentData.PreDecID);
                if (pre!=null)
                {
                    OnBuyFail();
                    TopTip.ShowSysTip(OStringTable.GetString(StringKey.TID_DECORATION_LOCKED, pre.Name));
                }
                else
                {
                    // When the prerequisite config is not found, the tip shows the raw PreDecID
                    // number and no failure sound plays.
                    TopTip.ShowSysTip(OStringTable.GetString(StringKey.TID_DECORATION_LOCKED, currentData.PreDecID.ToString()));
                }
                
            }
            else if (!module.CheckClout(this.itemId))
            {
                OnBuyFail();
                TopTip.ShowSysTip(OStringTable.GetString(StringKey.TID_CLOUT_NOT_ENOUGH_TIPS));
            }
            else if (!module.CheckBuyMoney(this.itemId))
            {
                OnBuyFail();
                TopTip.ShowSysTip(OStringTable.GetString(StringKey.TID_MONEY_NOT_ENOUGH_TIPS));
            }
            else if (module.BuyDecoration(this.itemId))
            {
                // After a purchase, both this view and the "RackPanel" window found in the
                // "Normal" layer are closed.
                OnBuySuc();
                CloseView();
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

        //使用
        public void OnClickUse()
        {
            // UseDecoration is called without any check in this view, and both windows are then
            // closed the same way as after a purchase.
            OnBuySuc();

            module = Game.Instance.GetModule<DecorationsModule>();
            module.UseDecoration(this.itemId);
            CloseView();
            UIWindow shop = UIRoot.Instance.GetUIWindowInLayer("RackPanel",-1, "Normal");
            UIRoot.Instance.CloseUIWindow(shop);
        }
    }
}
