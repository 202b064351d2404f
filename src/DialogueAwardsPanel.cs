/*
 * Shows a gold reward count from the window's user data. On claim it starts the gold balance
 * animation from the gold icon's screen position, then closes the window.
 */
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using UnityEngine.UI;
using ZalvaNor.Game;

public class DialogueAwardsPanel : UIViewBase
{
    public Text addCount;
    public RectTransform gold;

    protected override void OnViewClose()
    {
    }

    protected override void OnViewOpen()
    {
        // A userNumber of 50 shows as "X50".
        addCount.text = "X" + base.uiWindow.GetUserData("_").userNumber;
    }

    /// <summary>
    /// 领取奖励
    /// </summary>
    public void Receive()
    {
        var screenPos = RectTransformUtility.WorldToScreenPoint(uiWindow.canvas.worldCamera, gold.position);
        ZalvaNor.Game.Game.Instance.GetModule<BalanceModule>().ShowBalanceAnimation(BalanceModule.ECurrencyType.eCT_Gold, screenPos, -1);
        base.uiWindow.CloseMyself();
    }
}
