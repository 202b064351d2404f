/*
 * Gate screen for the mini game. Remaining plays are kept in player prefs under LittleGameTimes
 * and capped by the ELSPlayTimeMax constant. Starting a game spends one play, and leaving the full
 * count stamps LittleGameTimeStamp, which the countdown adds ELSAddTime to. A rewarded ad adds two
 * plays, up to the cap. Update polls once a second to redraw the countdown and, when the stored
 * count has changed, the button labels and visibility.
 */
using UnityEngine;
using Ohayoo.RDCenter.uGUI;
using System;
using UnityEngine.UI;

namespace ZalvaNor
{
    namespace Game
    {

        public class TetrisStartPanel : UIViewBase
        {
            /// <summary>
            /// Seconds left until the next poll in Update.
            /// </summary>
            float cdCheckTimer = 1f;
            /// <summary>
            /// -1 differs from every count this panel stores, so the first poll always refreshes
            /// the buttons.
            /// </summary>
            int cachePlayCount = -1;
            public Button confirmBtn;
            public Button addTimesBtn;
            public Text confirmText;
            public Text addTimesText;
            public Text countdownText;
            public GameObject countdown;

            protected override void OnViewOpen()
            {
                this.UpdateBtnText();
                this.UpdateShowBtn();
                this.UpdateCountDown();
            }

            protected override void OnViewClose()
            {
            }

            //开始挑战按钮设置
            public void OnStartGameClick()
            {
                int nLeftCnt = ZBS.PPE.GetInt("LittleGameTimes",0);
                if(nLeftCnt <= 0)
                {
                    return;
                }
                int max = OConstTable.GetConst("ELSPlayTimeMax");
                // Only leaving the full count starts the timer: with a max of 5, going from 5 to 4
                // stamps the time and going from 4 to 3 does not.
                if (nLeftCnt == max)
                {
                    ZBS.PPE.SetLong("LittleGameTimeStamp", GameTimeUtil.GetUnixTime());
                }
                nLeftCnt--;
                ZBS.PPE.SetInt("LittleGameTimes", nLeftCnt);
                // The userFloat from the window's "_" user data is handed to the game unchanged.
                Game.Instance.GetModule<NPCModule>().PlayTetrisGame(this.uiWindow.GetUserData("_").userFloat);
                //关闭界面
                OhayooUGUI.ClosePanelUIWindow("TetrisStartPanel");
            }

            public  void OnWatchADBtnClick()
            {
                //播放广告
                AdManager.ShowRewardAd("小游戏次数", "游戏次数", () => {
                    int nLeftCnt = ZBS.PPE.GetInt("LittleGameTimes", 0);
                    int max = OConstTable.GetConst("ELSPlayTimeMax");
                    // Example: a max of 5 with 4 left gives 6, which is clamped to 5.
                    nLeftCnt += 2;
                    if (nLeftCnt > max )
                        nLeftCnt = max;

                    // Updating the cache here stops the next poll from refreshing the buttons a
                    // second time.
                    this.cachePlayCount = nLeftCnt;
                    ZBS.PPE.SetInt("LittleGameTimes", nLeftCnt);

                    this.UpdateBtnText();

                    this.UpdateShowBtn();
                });
            }

            public void OnCloseBtnClick()
            {
                OhayooUGUI.ClosePanelUIWindow("TetrisStartPanel");
            }

            private void UpdateBtnText()
            {
                int nLeftCnt = ZBS.PPE.GetInt("LittleGameTimes", 0);
                int max = OConstTable.GetConst("ELSPlayTimeMax");
                this.confirmText.text = string.Format("开始挑战（{0}/{1}）", nLeftCnt, max);
                this.addTimesText.text = string.Format("补充2次（{0}/{1}）", nLeftCnt, max);
            }

            private void UpdateShowBtn()
            {
                int nLeftCnt = ZBS.PPE.GetInt("LittleGameTimes", 0);
                // Start shows only while plays remain, and the ad button only at exactly zero.
                this.confirmBtn.gameObject.SetActive( nLeftCnt > 0);
                this.addTimesBtn.gameObject.SetActive(nLeftCnt == 0);
                if(nLeftCnt == 0)
                {
                    BIHelper.instance.RewardADButtonShow("游戏次数", "小游戏次数");
                }
            }

            private void UpdateCountDown()
            {
                int nLeftCnt = ZBS.PPE.GetInt("LittleGameTimes", 0);
                int max = OConstTable.GetConst("ELSPlayTimeMax");
                if (nLeftCnt >= max)
                {
                    this.countdown.SetActive(false);
                    return;
                }
                int addTime = OConstTable.GetConst("ELSAddTime");

                // Seconds until the next play are the stamp plus ELSAddTime minus now, floored at
                // 0. Example: stamp 1000, ELSAddTime 300 and now 1100 give 200, shown as 3 minutes
                // and 20 seconds with the seconds zero-padded.
                var diff = ZBS.PPE.GetLong("LittleGameTimeStamp", 0L) + addTime - GameTimeUtil.GetUnixTime();
                if(diff < 0)
                {
                    diff = 0;
                }
                TimeSpan ts = TimeSpan.FromSeconds(diff);
                countdownText.text = string.Format("{0}分{1}{2}秒后+1", ts.Minutes, ts.Seconds < 10 ? "0" : "", ts.Seconds);

                this.countdown.SetActive(true);
            }

            void Update()
            {
                this.cdCheckTimer -= Time.deltaTime;
                if (this.cdCheckTimer > 0f)
                {
                    return;
                }
                this.cdCheckTimer = 1f;

                int nLeftCnt = ZBS.PPE.GetInt("LittleGameTimes", 0);

                // The countdown redraws on every poll; the buttons redraw only when the count
                // differs from the cache.
                this.UpdateCountDown();

                if (this.cachePlayCount != nLeftCnt)
                {
                    this.UpdateBtnText();
                    this.UpdateShowBtn();
                    this.cachePlayCount = nLeftCnt;
                }
            }
        }
    }
}
