/*
 * Shows the top balance bar and pops floating "+N" numbers over it. While the view is open it
 * listens for two broadcast messages. One plays the bar's hide or show animation. The other spawns
 * a number at a screen point, lifts and fades it with DOTween, and returns it to a pool when the
 * move ends. On open it also gives the flyToBalance transform to every BalanceItem child, inactive
 * ones included.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using DG.Tweening;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using UnityEngine.UI;
using ZalvaNor.Game;

public class BalancePanel : UIViewBase
{
    public GameObject Top;
    public Animator topAim;
    public float moveY = 117;
    public float moveStartOff = 30;
    public float duration = 1;
    public float end_A = 0;
    public AnimationCurve animationCurve;
    
    public FloatingWordItem prefabItem;
    public RectTransform parent;
    /// <summary>
    /// Pool of finished items, used as a stack by GetItem; items come back only from the move
    /// tween's completion callback.
    /// </summary>
    private List<FloatingWordItem> floatingWordItems = new List<FloatingWordItem>();
    
    public Transform flyToBalance;
    
    protected override void OnViewClose()
    {
        // Removes the same handlers OnViewOpen adds, so a closed view gets no more messages.
        Messenger.RemoveListener<bool>("MN_Hide_AllUI", HideAllUI);
        Messenger.RemoveListener<int,bool,Vector2>("MN_FloatingWorldItem", OnFloatingWorldItem);
    }

    protected override void OnViewOpen()
    {
        Messenger.AddListener<bool>("MN_Hide_AllUI", HideAllUI);
        
        Messenger.AddListener<int,bool,Vector2>("MN_FloatingWorldItem",OnFloatingWorldItem);
        HideAllUI(false);
        var balanceItems = this.gameObject.GetComponentsInChildren<BalanceItem>(true);
        foreach (var balanceItem in balanceItems)
        {
            balanceItem.flyToBalanceParent = flyToBalance;
        }
    }

    private void OnFloatingWorldItem(int value, bool isDouble,Vector2 Pos)
    {
        var floatingWorldItem = GetItem();
        if (floatingWorldItem)
        {
            floatingWorldItem.gameObject.SetActive(true);
            floatingWorldItem.SetValue(value, isDouble);
            var targetRectTransform = parent;

            //获取世界坐标并转换
            Vector2 localPos;
            // The screen point becomes a point in parent's space, the rect that new items are
            // created under.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(targetRectTransform, Pos,
                this.uiWindow.canvas.worldCamera, out localPos);
            RectTransform floatingRect = floatingWorldItem.transform as RectTransform;
            
            // Example: with moveStartOff 30 and moveY 117, a point mapping to (0, 0) starts at (0,
            // 30) and ends at (0, 147) after duration seconds.
            localPos = new Vector2(localPos.x, localPos.y+moveStartOff);
            floatingRect.anchoredPosition = localPos;
            
            
            var targetPos = new Vector2(localPos.x, localPos.y + moveY);
            floatingRect.DOAnchorPos(targetPos, duration).SetEase(animationCurve).onComplete = () =>
            {
                //回收 加入缓存
                floatingWorldItem.gameObject.SetActive(false);
                floatingWordItems.Add(floatingWorldItem);
            };
            // Pooled items come back faded to end_A, so alpha is reset before the fade starts
            // again.
            floatingWorldItem.canvasGroup.alpha = 1;
            floatingWorldItem.canvasGroup.DOFade(end_A, duration).SetEase(animationCurve);
        }
    }

    private FloatingWordItem GetItem()
    {
        FloatingWordItem item = null;
        // Reuses the most recently returned item; only an empty pool creates a new one under
        // parent.
        if (floatingWordItems.Count > 0)
        {
            item = floatingWordItems[floatingWordItems.Count - 1];
            floatingWordItems.RemoveAt(floatingWordItems.Count-1);
        }
        else
        {
            item = Instantiate(prefabItem, parent);
        }

        return item;
    }


    private void HideAllUI(bool hide)
    {
        if (hide)
        {
            topAim.Play("Ani_ui_mannytop");
        }
        else
        {
            topAim.Play("Ani_ui_mannytop01");
        }
    }
}
