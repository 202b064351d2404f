/*
 * Result panel for the block-stacking mini game. It reads the gold reward and whether an extra
 * minute is still allowed from the window's "_" user data. Closing grants that gold, runs an
 * optional callback, closes the window and destroys the game. Watching a rewarded ad instead
 * extends the game by 60 seconds and closes the window without paying yet.
 */
using UnityEngine;
using Ohayoo.RDCenter.uGUI;
using UnityEngine.UI;

namespace ZalvaNor
{
    namespace Game
    {

        public class TetrisFinishPanel : UIViewBase
        {

            public GameObject playOneMinMoreBtn;
            public Text rewardCountText;

            private int addValue;
            private bool bCanPlayMore;

            protected override void OnViewOpen()
            {
                this.addValue = this.uiWindow.GetUserData("_").userNumber;
                // A userLong of 0 means the extra-minute option is still available; any other
                // value hides its button.
                this.bCanPlayMore = (this.uiWindow.GetUserData("_").userLong == 0);
                this.rewardCountText.text = this.addValue.ToString();
                this.playOneMinMoreBtn.SetActive(this.bCanPlayMore);
                if (this.bCanPlayMore)
                {
                    BIHelper.instance.RewardADButtonShow("增加时间", "小游戏时间");
                }
            }

            protected override void OnViewClose()
            {
            }

            //再玩一分钟按钮设置
            public void OnPlayOneMinMoreBtnClick()
            {
                //播放广告
                AdManager.ShowRewardAd("小游戏时间", "增加时间", () => {
                    //增加1分钟（调用小游戏部分提供的方法 ）
                    Game.Instance.GetModule<NPCModule>().TryAgain(60);
                    //关闭界面
                    OhayooUGUI.ClosePanelUIWindow("TetrisFinishPanel");
                });
            }

            public void OnCloseClick()
            {
                // The reward text's screen position is passed as coordinates with the gold grant.
                Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(this.uiWindow.canvas.worldCamera, rewardCountText.transform.position);
                //给钱
                Game.Instance.GetModule<BalanceModule>().AddCurrency(BalanceModule.ECurrencyType.eCT_Gold, addValue, true, true, 
                    screenPoint.x, screenPoint.y, null, "俄罗斯方块", "0");

                // An optional callback stored as userObject runs after the gold is granted and
                // before the window closes; a value that is not an Action is skipped.
                System.Action onClick = this.uiWindow.GetUserData("_").userObject as System.Action;
                if (onClick != null)
                {
                    onClick();
                }
                OhayooUGUI.ClosePanelUIWindow("TetrisFinishPanel");
                //干掉小游戏获取金币
                Game.Instance.GetModule<NPCModule>().DestroyTetrisGame();

            }
        }
    }
}
