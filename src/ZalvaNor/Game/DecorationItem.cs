/*
 * Drives one card in the decoration grid. Init stores the decoration id, fills the name and icon
 * from the DecorationsModule config, and applies the card's state through SetStateItem, which
 * switches markers off and then turns on the ones that state needs. A tap runs OnSelectItem: it
 * broadcasts "MN_Hide_AllDecorationHandle" so every enabled card hides its handle, then either
 * opens the "DecorationItemShow" window for this id or shows a tip about the unmet prerequisite. A
 * card hears that broadcast only while enabled, subscribing in OnEnable and unsubscribing in
 * OnDisable.
 */
using JacobGames.SuperInvoke;
using Ohayoo.RDCenter.uGUI;
using Ohayoo.ResourceManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using static BalanceModule;
using static DecorationsModule;

namespace ZalvaNor.Game
{
    public class DecorationItem : MonoBehaviour
    {
        public Text Name;
        public Image StateBuy;
        public Image StateUse;
        public Image Bg;
        public Image ItemIcon;
        public GameObject Mask;
        public TMPro.TMP_Text tMP_Text;

        public Material lockM;

        public Sprite bg1,bg2;

        public Color silhouette;

        /// <summary>
        /// 装饰id/图鉴id
        /// </summary>
        private int id;

        /// <summary>
        /// Must run before SetStateItem or OnSelectItem can work, because both look up data by the
        /// id stored here. SetStateItem is called only after id is assigned, so the first two steps
        /// cannot swap. The handle is hidden on every Init.
        /// </summary>
        public void Init(DecorationData decorationData)
        {
            id = decorationData.id;
            DecorationsModule module = Game.Instance.GetModule<DecorationsModule>();
            var config = module.GetDecorationFromConfigById(decorationData.id);
            Name.text = config.Name;
            SetStateItem(decorationData.decorationState);
            ShowHandle(false);
            // The icon loads asynchronously from the atlas the module returns, so the sprite may
            // appear after Init has returned.
            SetItemIcon.SetIconAsync(module.GetItemAtlas(true), config.IconPic, ItemIcon);
        }

        public GameObject handle;
        public void ShowHandle(bool showHandle) 
        {
            // Skips SetActive when the handle already has the requested state.
            if(handle.gameObject.activeSelf != showHandle)
            {
                handle.gameObject.SetActive(showHandle);
            }
        }

        /// <summary>
        /// 根据状态刷新显示
        /// </summary>
        /// <param name="state"></param>
        public void SetStateItem(DecorationState state)
        {
            // The branch is chosen from the state argument, but inUse and UnlockNum are read fresh
            // from the module for the stored id.
            DecorationsModule module = Game.Instance.GetModule<DecorationsModule>();
            DecorationData data = module.GetDecorationDataById(id);
            var config = module.GetDecorationFromConfigById(id);
            // Every visual is reset to the unlocked-and-plain look first so a reused card does not
            // keep the silhouette, mask, price or bought and in-use markers from an earlier state.
            Bg.sprite = bg1;
            ItemIcon.material = null;
            ItemIcon.color = Color.white;
            Mask.SetActive(false);
            tMP_Text.gameObject.SetActive(false);
            StateBuy.gameObject.SetActive(false);
            StateUse.gameObject.SetActive(false);
            switch (state)
            {
                // An owned item shows the in-use marker on the bg2 background when it is in use;
                // otherwise it shows the bought marker on the default background.
                case DecorationState.HaveBuy:
                    if (data.inUse)
                    {
                        StateBuy.gameObject.SetActive(false);
                        StateUse.gameObject.SetActive(true);
                        Bg.sprite = bg2;
                    }
                    else
                    {
                        StateBuy.gameObject.SetActive(true);
                        StateUse.gameObject.SetActive(false);
                    }
                    break;
                // A locked card hides the real name behind "???" and draws the icon with lockM in
                // the silhouette tint under the mask.
                case DecorationState.Lock:
                    Name.text = "???";
                    ItemIcon.material = lockM;
                    ItemIcon.color = silhouette;
                    Mask.gameObject.SetActive(true);
                    break;
                case DecorationState.UnLock:
                    tMP_Text.gameObject.SetActive(true);
                    // An unlockable card shows its price as an inline sprite followed by
                    // UnlockNum; for example, UnlockNum 500 renders the sprite tag and then "500".
                    tMP_Text.text = string.Format("<size=40><sprite name=\"ui_global_currency_0\"></size>{0}", config.UnlockNum);
                    break;
            }
        }

        /// <summary>
        /// 选中item
        /// </summary>
        public void OnSelectItem()
        {
            // The broadcast is sent first so every enabled card, this one included, hides its
            // handle before any window or tip appears.
            Messenger.Broadcast("MN_Hide_AllDecorationHandle");
            DecorationsModule module = Game.Instance.GetModule<DecorationsModule>();
            DecorationData data = module.GetDecorationDataById(id);
            var config = module.GetDecorationFromConfigById(id);
            // Any state other than Lock opens the detail window and passes this card's id through
            // the window's user data.
            if(data.decorationState != DecorationState.Lock)
            {
                UIWindow _window = OhayooUGUI.GetOrOpenPanelUIWindow("DecorationItemShow", "Normal");
                _window.GetUserData().userID = id;
                return;
            }

            // For a locked card the tip depends on its prerequisite. If the prerequisite is itself
            // in UnLock state, the tip names it; otherwise a generic not-unlocked tip is shown.
            int preId = module.GetPreDecoration(config.Id);
            DecorationData preData = module.GetDecorationDataById(preId);
            if (preData.decorationState == DecorationState.UnLock)
            {
                var preConfig = module.GetDecorationFromConfigById(preData.id);
                TopTip.ShowSysTip(OStringTable.GetString(StringKey.TID_DECORATION_LOCKED, preConfig.Name));
                return;
            }
            TopTip.ShowSysTip(OStringTable.GetString(StringKey.TID_NEXT_NOT_UNLOCK_1));
        }

        private void OnEnable()
        {
            // Paired with the RemoveListener in OnDisable, so inactive cards ignore the broadcast
            // and no stale delegate stays registered.
            Messenger.AddListener("MN_Hide_AllDecorationHandle",OnHideAllHand);
        }

        private void OnDisable()
        {
            Messenger.RemoveListener("MN_Hide_AllDecorationHandle",OnHideAllHand);
        }

        void OnHideAllHand()
        {
            ShowHandle(false);
        }

    }
}
