/*
 * Drives a scene button that shows the count of idle rewards waiting to be collected. Start
 * subscribes ShowUI and a hide-everything handler to messenger events, and OnDestroy removes the
 * same pair. The handler plays an open or close animation. A close turns the tip off through a
 * delayed job held in job, and a later open kills that job so the tip is not switched off after it
 * reappears. Clicking opens the reward panel when the module says there is something to show, and
 * otherwise shows a short message.
 */
using JacobGames.SuperInvoke;
using Ohayoo.RDCenter.uGUI;
using TMPro;
using UnityEngine;
using ZalvaNor.Game;

public class HangUpDecoration : SceneDecoration
{
    public GameObject tip;
    public TMP_Text tMP_Text;

    public Animator animator;

    void Start()
    {
        Messenger.AddListener<bool>("MN_ShowHangUpUI", ShowUI);
        Messenger.AddListener<bool>("MN_Hide_AllUI_Real", DialogueStoryState);
    }
    
    private bool hideAll;
    
    private void DialogueStoryState(bool hide)
    {
        DialogueStoryState(hide,false);
    }
    
    private void DialogueStoryState(bool hide,bool forceCount)
    {
        // hideAll is set before ShowUI runs, so a hide call leaves the tip active and lets the
        // close animation play before the delayed job turns it off.
        hideAll = hide;
        
        var module = ZalvaNor.Game.Game.Instance.GetModule<HangUpModule>();
        // Read before ShowUI, which may turn the tip on; a pending hide means it is closing.
        bool shown = tip.activeSelf && job == null;

        ShowUI(module.ShowUI && !hide);
        
        bool state = module.ShowUI && !hide;

        // For example, if the tip is visible with no pending job and a show arrives, this returns
        // without replaying the open animation.
        if (shown && state)
        {
            return;
        }
        
        // Killing the pending close matters when show follows hide within 0.2 s. Without it, the
        // delayed job would deactivate the tip that was just reopened.
        if (job!=null)
        {
            job.Kill();
            job = null;
        }
        if (state)
        {
            animator.Play("Ani_ui_zhangben");
            tip.gameObject.SetActive(state);
        }
        else
        {
            animator.Play("Ani_ui_zhangben01");
            job = SuperInvoke.Run(() =>
            {
                job = null;
                // The Unity null check skips the deactivation when this object was destroyed
                // during the 0.2 s delay.
                if (this)
                {
                    tip.gameObject.SetActive(false);
                }
            }, 0.2f);
        }
    }


    public override void Init()
    {
        base.Init();
        // ShowUI(false) can be ignored while UI is hidden, so the tip is also switched off
        // directly to start from a known state.
        ShowUI(false);
        tip.gameObject.SetActive(false);
        var module = ZalvaNor.Game.Game.Instance.GetModule<HangUpModule>();
        if (module.ShowUI)
        {
            ShowUI(true);
        }
    }


    public override void OnClick(Vector2 pos)
    {
        base.OnClick(pos);
        var module = ZalvaNor.Game.Game.Instance.GetModule<HangUpModule>();

        if (module.ShowUI)
        {
            OhayooUGUI.GetOrOpenPanelUIWindow("HangUpPanel", "Normal");
        }
        else
        {
            TopTip.ShowSysTip(OStringTable.GetString("TID_TIPS_NO_MONEY_TO_GET"));
        }
    }
    
    public void OnClickFromUI()
    {
        OnClick(Vector2.zero);
    }


    void OnDestroy()
    {
        Messenger.RemoveListener<bool>("MN_ShowHangUpUI", ShowUI);
        Messenger.RemoveListener<bool>("MN_Hide_AllUI_Real", DialogueStoryState);
    }


    /// <summary>
    /// Does nothing while this object's hide flag or the main panel's hide state is set. Showing
    /// also refreshes the label with the current count.
    /// </summary>
    private void ShowUI(bool show)
    {
        var state = ZalvaNor.Game.Game.Instance.GetModule<MainPanelUIModule>();

        if (!hideAll && !state.hideState)
        {
            tip.gameObject.SetActive(show);
            if (show)
            {
                var hangUp = ZalvaNor.Game.Game.Instance.GetModule<HangUpModule>();

                tMP_Text.text = $"{OStringTable.GetString("TID_OFF_LINE_BUTTON")}{hangUp.GetHangUpCount()}";
            }
        }
        
    }
    
    private IJob job;
}
