/*
 * Shows the offline earnings amount and grants it, either directly or doubled after a rewarded ad.
 * The reward animation starts from the pressed button's target rect. The amount text is rebuilt
 * whenever the MN_ShowHangUpUI message arrives while the view is open.
 */
using Ohayoo.RDCenter.uGUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HangUpPanel : UIViewBase
{
    public TMP_Text count;
    public RectTransform targetRect;
    public RectTransform targetRectDouble;
    Canvas parentCanvas;

    protected override void OnViewClose()
    {
        Messenger.RemoveListener<bool>("MN_ShowHangUpUI", OnHangUpCall);
    }

    protected override void OnViewOpen()
    {
        ZalvaNor.Game.HangUpModule hangUpModule = ZalvaNor.Game.Game.Instance.GetModule<ZalvaNor.Game.HangUpModule>();
        
        Messenger.AddListener<bool>("MN_ShowHangUpUI", OnHangUpCall);
        count.text = ZalvaNor.Game.OStringTable.GetString("TID_OFF_LINE_GET") + "<size=50><sprite name=\"ui_global_currency_0\"></size>" + hangUpModule.GetHangUpCount();
        // Cached for the click handlers, which convert target rect positions with this canvas's
        // camera.
        parentCanvas = this.uiWindow.canvas;

        BIHelper.instance.RewardADButtonShow("双倍领取账本", "钱");
    }

    public void OnClickGetReward()
    {
        ZalvaNor.Game.Game.Instance.GetModule<ZalvaNor.Game.HangUpModule>().GetReward(RectTransformUtility.WorldToScreenPoint(parentCanvas.worldCamera, targetRect.position));
        this.CloseParentWindow();
    }
    
    public void OnClickGetDoubleReward()
    {
        //埋点
        AdManager.ShowRewardAd("钱", "双倍领取账本", ()=>{
            ZalvaNor.Game.Game.Instance.GetModule<ZalvaNor.Game.HangUpModule>().GetDoubleReward(RectTransformUtility.WorldToScreenPoint(parentCanvas.worldCamera, targetRectDouble.position));
            this.CloseParentWindow();
        });
    }

    void OnHangUpCall(bool show)
    {
        ZalvaNor.Game.HangUpModule hangUpModule = ZalvaNor.Game.Game.Instance.GetModule<ZalvaNor.Game.HangUpModule>();
        // Built the same way as in OnViewOpen; the bool argument is not used.
        count.text = ZalvaNor.Game.OStringTable.GetString("TID_OFF_LINE_GET") + "<size=50><sprite name=\"ui_global_currency_0\"></size>" + hangUpModule.GetHangUpCount();
    }
}
