/*
 * Shows a prompt while the invite cooldown runs, with either the remaining time or a general text,
 * and offers a reward ad that runs the invite at once. NPCItem opens the panel and writes a bool
 * and itself into the window's user data, and the panel reads both on open. The text is kept in
 * step with the cooldown, and the panel closes itself as soon as the cooldown has passed.
 */
using Ohayoo.RDCenter.uGUI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZalvaNor.Game
{
    public class AttractCustomPanel : UIViewBase
    {
        public Text InfoText;

        bool bDirectClick;
        NPCItem npcItemRef;
        /// <summary>
        /// Delays the first refresh by half a second; the timer is never reset, so after that the
        /// text is refreshed on every frame.
        /// </summary>
        float m_checkTimer = 0.5f;

        protected override void OnViewOpen()
        {
            // NPCItem sets true when the invite button is pressed during the cooldown and false
            // from its fast-click ad prompt; only true shows the remaining time.
            bDirectClick = (bool)uiWindow.GetUserData("_", true).userObject;
            npcItemRef = uiWindow.GetUserData("_", true).userUnityObj as NPCItem;

            UpdateInfoText();

            BIHelper.instance.RewardADButtonShow("吆喝","顾客");
        }

        protected override void OnViewClose()
        {
        }

        private void Update()
        {
            m_checkTimer -= Time.deltaTime;
            if (m_checkTimer > 0)
            {
                return;
            }

            UpdateInfoText();
        }

        void UpdateInfoText()
        {
            NPCModule npcModule = Game.Instance.GetModule<NPCModule>();
            int inviteNPCCD = OConstTable.GetConst("CallSomeInCD", 0);
            long currTime = GameTimeUtil.GetUnixTime();
            long lastInviteTime = npcModule.GetLastInviteNPCTime();
            long passDuration = (currTime - lastInviteTime);
            // With the cooldown over the panel closes itself, and this also happens on open.
            if (passDuration >= inviteNPCCD)
            {
                OnCloseBtnClick();
                return;
            }

            if(bDirectClick)
            {
                // Example: a 300 s cooldown with 170 s passed leaves 130 s, shown as 2分10秒; with
                // exactly 120 s left, only 2分 is shown.
                TimeSpan span = TimeSpan.FromSeconds(inviteNPCCD - passDuration);
                string text = "";
                if (span.Minutes > 0 && span.Seconds > 0)
                {
                    text = $"{span.Minutes}分{span.Seconds}秒";
                }
                else if(span.Minutes > 0)
                {
                    text = $"{span.Minutes}分";
                }
                else if(span.Seconds > 0)
                {
                    text = $"{span.Seconds}秒";
                }

                text = "<color=#C74709>" + text + "</color>";
                InfoText.text = OStringTable.GetString("TID_CALL_SOME_IN_DESC_1", text);
            }
            else
            {
                InfoText.text = OStringTable.GetString("TID_CALL_SOME_IN_DESC_2");
            }
        }

        public void OnPlayADClick()
        {
            if (npcItemRef == null)
            {
                return;
            }

            // The invite and the close run only inside the callback passed to the reward ad.
            AdManager.ShowRewardAd("顾客", "吆喝",() => {
                npcItemRef.DoInviteCustom();
                OnCloseBtnClick();
            });
        }

        public void OnCloseBtnClick()
        {
            OhayooUGUI.ClosePanelUIWindow("AttractCustomPanel");
        }
    }
}
