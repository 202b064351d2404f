/*
 * Drives the main HUD. On open it registers every MainBtnItem and BtnRootItem below it by
 * GameObject name, subscribes to two messages, plays the show animations and tells the tutorial
 * that the main panel has started. Requests to hide all UI are counted, so nested hide and show
 * messages keep the HUD hidden until the last show arrives. A show-button message reveals the
 * BtnRootItem with that name, and both listeners are removed on close.
 */
using Ohayoo.RDCenter.Base.Runtime;
using Ohayoo.RDCenter.DalneFen.AAS;
using Ohayoo.RDCenter.uGUI;
using System.Collections.Generic;


using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;


namespace ZalvaNor.Game
{
    public class MainPanel : UIViewBase
    {
        [Space(30)]
        public GameObject top;
        public GameObject rightTop;
        public GameObject bottom;
        public GameObject rightBottom;
        public MainBtnItem[] mainBtnItems;
        public NPCItem npcItem;
        public GameObject root;
        public Animator topAim;
        public Animator rightAim;
        public Animator bottomAim;
        public Animator leftAim;
        /// <summary>
        /// Keyed by GameObject name; Dictionary.Add throws if two children share a name.
        /// </summary>
        Dictionary<string, MainBtnItem> mainBtn = new Dictionary<string, MainBtnItem>();
        Dictionary<string, BtnRootItem> btnRootShow = new Dictionary<string, BtnRootItem>();
        /// <summary>
        /// Number of hide requests still open; 0 means the HUD is shown.
        /// </summary>
        int count = 0;
        #region UIViewBase

        protected override void OnViewOpen()
        {
            Init();
            Messenger.AddListener<bool>("MN_Hide_AllUI_Real", DialogueStoryState);
            Messenger.AddListener<string, string>("MN_MainPanel_ShowBtn", StartShowButton);
            ReSetAll();
            Messenger.Broadcast("MN_Tutorial_MainStart");
        }

        protected override void OnViewClose()
        {
            Messenger.RemoveListener<bool>("MN_Hide_AllUI_Real", DialogueStoryState);
            Messenger.RemoveListener<string, string>("MN_MainPanel_ShowBtn", StartShowButton);
        }
        private void Init()
        {
            // Includes inactive children, so buttons hidden at open are still registered and
            // initialised.
            mainBtnItems = this.transform.GetComponentsInChildren<MainBtnItem>(true);
            foreach (var mainBtnItem in mainBtnItems)
            {
                mainBtnItem.Init();
                mainBtn.Add(mainBtnItem.name, mainBtnItem);
            }

            var btnItems = this.transform.GetComponentsInChildren<BtnRootItem>(true);
            foreach (var btnItem in btnItems)
            {
                btnRootShow.Add(btnItem.name, btnItem);
            }
        }
        #endregion
        /// <summary>
        /// childNodes is not used, and keys with no matching BtnRootItem are ignored.
        /// </summary>
        public void StartShowButton(string key, string childNodes = null)
        {
            if (btnRootShow.ContainsKey(key))
            {
                btnRootShow[key].ShowItem();
            }
        }
        /// <summary>
        /// Example: true, true, false leaves count at 1 and the HUD hidden, and a second false
        /// brings it to 0 and replays the show animations. A false at count 0 goes to -1, is
        /// clamped back to 0 and does not reset anything.
        /// </summary>
        void DialogueStoryState(bool value)
        {
            if (value)
            {
                if(count == 0)
                {
                    CloseAll();
                }
                count++;
            }
            else
            {
                count--;
                if (count == 0)
                {
                    ReSetAll();
                }
                count = count < 0 ? 0 : count;
            }
        }
        public void CloseAll()
        {
            // Each edge of the HUD plays its plain state here and its 01 state in ReSetAll.
            topAim.Play("Ani_ui_top");

            rightAim.Play("Ani_ui_right");

            bottomAim.Play("Ani_ui_bottom");

            leftAim.Play("Ani_ui_left");

            foreach (var item in mainBtn)
            {
                item.Value.OnStartHide();
            }
        }

        public void ReSetAll()
        {
            topAim.Play("Ani_ui_top01");

            rightAim.Play("Ani_ui_right01");

            bottomAim.Play("Ani_ui_bottom01");

            leftAim.Play("Ani_ui_left01");

            foreach (var item in mainBtn)
            {
                item.Value.OnMainPanelReset();
            }
            // Sent after every reset, including the one at open and each time the last hide
            // request ends.
            Messenger.Broadcast("MN_Tutorial_UIReturn");
        }
    }
}
