namespace Ohayoo.Merge.Tutorial.Data
{
    public enum ETutorialRecordTime
    {
        TRT_None = 0,
        TRT_Start = 1,
        TRT_End = 2,
    }

    /// <summary>
    /// What finishes a step (TutorialView).
    /// </summary>
    public enum ETutorialStepFinishType
    {
        /// <summary>
        /// 点击引导的按钮或背景
        /// </summary>
        TS_UIClick = 0,
        /// <summary>
        /// 点击对话框
        /// </summary>
        TS_DialogClick = 1,
        /// <summary>
        /// NPC进场（只停止跟随，靠 duration 结束）
        /// </summary>
        TS_NPC_Enter = 2,
        /// <summary>
        /// 手动招来顾客 MN_ManuallyAddCustom
        /// </summary>
        TS_NPC_Manually = 3,
        /// <summary>
        /// 主界面返回 MN_Tutorial_UIReturn
        /// </summary>
        TS_UI_Return = 4,
        /// <summary>
        /// 顾客购买 MN_Tutorial_NPCBuy
        /// </summary>
        TS_NPC_Buy = 5,
        /// <summary>
        /// 购买动画播完 MN_Tutorial_FinishPlayBuyAnimation
        /// </summary>
        TS_NPC_PlayBuyAnimation = 6,
        /// <summary>
        /// 剧情关闭 MN_DialogueClose
        /// </summary>
        TS_UI_DialogueClose = 7,
        /// <summary>
        /// 引导的NPC离场 MN_NPC_LeaveScene
        /// </summary>
        TS_NPC_Disappear = 8,
    }

    public enum ETutorialAvatarPos
    {
        AP_Hide = 0,
        AP_Left = 1,
        AP_Right = 2,
    }

    public enum ETutorialHandAnimType
    {
        TH_Tap = 0,
        TH_DoubleTap = 1,
        TH_TapHold = 2,
        TH_Swipe = 3,
    }
}
