/// <summary>
/// Event-name keys for the message system. A sender and its listeners match only when the strings
/// are equal, so renaming a value breaks every subscriber that still uses the old text.
/// </summary>
public struct MessageName
{
    #region 测试
    /// <summary>
    /// Several constants below differ from their values, for example MN_FinishTetris is
    /// "MN_EndTetris" and MN_NPCEnterScene is "MN_NPCCreated". Always refer to the constant rather
    /// than retyping its string.
    /// </summary>
    public const string MN_TEST_MSG = "TestMsg";

    /// <summary>
    /// 输入该文本消息
    /// </summary>
    public const string O_INPUT_MSG = "OnInputCallBackMsg";

    /// <summary>
    /// 聊天开始
    /// </summary>
    public const string MN_ONCHATSTART = "MN_OnChatStart";

    /// <summary>
    /// 聊天结束
    /// </summary>
    public const string MN_ONCHATEND = "MN_OnChatEnd";
    #endregion

    /// <summary>
    /// 异步获取货币
    /// </summary>
    public const string MN_BALANCE_ASYNCCURRENCY = "MN_Balance_AsyncCurrency";

    /// <summary>
    /// 刷新货币数值
    /// </summary> 
    public const string MN_BALANCE_refreshToShow = "MN_BALANCE_refreshToShow";

    /// <summary>
    /// 显示动画
    /// </summary>
    public const string MN_Balance_AnimationUIShow = "MN_Balance_animationUIShow";

    /// <summary>
    /// NPC离开场景
    /// </summary> 
    public const string MN_NPC_LEAVE_SCENE = "MN_NPC_LeaveScene";

    /// <summary>
    /// 解锁某个物品 显示解锁界面 自动寻路
    /// </summary>
    public const string MN_SYSTEM_UNLOCK = "MN_System_Unlock";

    /// <summary>
    /// 解锁商品
    /// </summary>
    public const string MN_MERCHANDISE_ITEM_UNLOCK = "MN_Merchandise_ItemUnlock";

    /// <summary>
    /// 购买商品
    /// </summary>
    public const string MN_MERCHANDISE_ITEM_Buy = "MN_Merchandise_ItemBuy";

    /// <summary>
    /// 解锁装修品
    /// </summary>
    public const string MN_Decoration_Unlock = "MN_Decoration_Unlock";

    /// <summary>
    /// 取消使用这个装修品
    /// </summary>
    public const string MN_Decoration_UnUse = "MN_Decoration_UnUse";

    /// <summary>
    /// 使用这个装修品
    /// </summary>
    public const string MN_Decoration_Use = "MN_Decoration_Use";

    /// <summary>
    /// 购买该装修品
    /// </summary>
    public const string MN_Decoration_Buy = "MN_Decoration_Buy";
    
    /// <summary>
    /// 一次性任务完成
    /// </summary>
    public const string MN_OnPreTaskFinish = "MN_OnPreTaskFinish";

    /// <summary>
    /// 一次性任务奖励领取
    /// </summary>
    public const string MN_OnPreTaskGetReward = "MN_OnPreTaskGetReward";

    /// <summary>
    /// 手动前往该一次性任务
    /// </summary>
    public const string MN_OnPreTaskGoToManually = "MN_OnPreTaskGoToManually";

    /// <summary>
    /// 主动前往各个任务
    /// </summary>
    public const string MN_OnPreTaskGoToManuallyMutl = "MN_OnPreTaskGoToManuallyMutl";

    
    /// <summary>
    /// 一次性任务全部完成
    /// </summary>
    public const string MN_OnPreTaskAllFinish = "MN_OnPreTaskAllFinish";

    /// <summary>
    /// 剧情触发
    /// </summary>
    public const string MN_DialogueStoryState = "MN_DialogueStoryState";
    
    /// <summary>
    /// 隐藏UI
    /// </summary>
    public const string MN_Hide_AllUI = "MN_Hide_AllUI";

    /// <summary>
    /// 隐藏UI2
    /// </summary>
    public const string MN_Hide_AllUI_Real = "MN_Hide_AllUI_Real";
    /// <summary>
    /// The MN_TUTORIAL_* and MN_Tutorial_NPCBuy entries further down are static fields rather than
    /// const. They can be reassigned at runtime and cannot be used where a compile-time constant is
    /// required.
    /// </summary>
    public const string MN_ShowHangUpUI = "MN_ShowHangUpUI";
    
    /// <summary>
    /// 手动添加私人定制
    /// </summary>
    public const string MN_ManuallyAddCustom = "MN_ManuallyAddCustom";

    /// <summary>
    /// 剧情关闭
    /// </summary>
    public const string MN_DialogueClose = "MN_DialogueClose";

    /// <summary>
    /// 隐藏装修操作
    /// </summary>
    public const string MN_Hide_AllDecorationHandle = "MN_Hide_AllDecorationHandle";

    /// <summary>
    /// 按钮收隐
    /// </summary>
    public const string MN_MainPanel_ShowBtn = "MN_MainPanel_ShowBtn";

    /// <summary>
    /// 飘动的世界
    /// </summary>
    public const string MN_FloatingWorldItem = "MN_FloatingWorldItem";

    /// <summary>
    /// 问卷调查
    /// </summary>
    public const string MN_GetQuestionaireReward = "MN_GetQuestionaireReward";
    #region 【Tutorial新手引导】
    /// <summary>
    /// 广播 新手流程开始
    /// </summary>
    public const string MN_TUTORIAL_MAINSTART = "MN_Tutorial_MainStart";

    /// <summary>
    /// 监听 锁定相机到一个位置 此过程到UnLock中间 不允许手机点击屏幕 移动相机
    /// </summary>
    public const string MN_TUTORIAL_LockNPC = "MN_Tutorial_LockNPC";
    
    /// <summary>
    /// 监听 解锁相机 此过程到LockNPC中间 不允许手机点击屏幕 移动相机
    /// </summary>
    public const string MN_TUTORIAL_UnLockNPC = "MN_Tutorial_UnLockNPC";

    /// <summary>
    /// 广播 整修完成 传NPC名字
    /// </summary>
    public const string MN_Tutorial_FinishFix = "MN_Tutorial_FinishFix";

    
    /// <summary>
    /// 广播 完成播放购买金币动画 传NPC名字
    /// </summary>
    public const string MN_Tutorial_FinishPlayBuyAnimation = "MN_Tutorial_FinishPlayBuyAnimation";


    /// <summary>
    /// 引导 返回UI界面
    /// </summary>
    public const string MN_Tutorial_UIReturn = "MN_Tutorial_UIReturn";
    
    
    /// <summary>
    /// 广播 点击NPC形象 传NPC名字 如果是图片的后边会加 Image
    /// </summary>
    public const string MN_Tutorial_ClickImage = "MN_Tutorial_ClickImage";
    
    /// <summary>
    /// 广播 调用Dialogue.Show()
    /// </summary>
    public const string MN_Tutorial_Ellipsis = "MN_Tutorial_Ellipsis";

    /// <summary>
    /// 广播开始俄罗斯
    /// </summary>
    public const string MN_BeginTetris = "MN_BeginTetris";
    
    /// <summary>
    /// 广播结束俄罗斯
    /// </summary>
    public const string MN_FinishTetris = "MN_EndTetris";
    
    /// <summary>
    /// 广播全部垃圾回收完成
    /// </summary>
    public const string MN_AllGarbageCollected = "MN_AllGarbageCollected";

    /// <summary>
    /// 广播 NPC进入了到场景 NPC属性
    /// </summary>
    public const string MN_NPCEnterScene = "MN_NPCCreated";

    /// <summary>
    /// 广播 老板坐下 NPC属性
    /// </summary>
    public const string MN_ShopKeeperSeated = "MN_ShopKeeperSeated";

    /// <summary>
    /// 广播 富翁开始购买
    /// </summary>
    public const string MN_RichManBeginPurchase = "MN_RichManBeginPurchase";

    /// <summary>
    /// 广播 富翁结束购买
    /// </summary>
    public const string MN_RichManFinishPurchase = "MN_RichManFinishPurchase";
    
    /// <summary>
    /// 监听 锁定玩家 让玩家不能自动寻路 点击按键 点击UI
    /// </summary>
    public static string MN_TUTORIAL_LOCKCAMERA = "MN_TUTORIAL_LOCKCAMERA";

    /// <summary>
    /// 广播 开始UI等帧之后开始摄像机过渡
    /// </summary>
    public static string MN_TUTORIAL_NEXTSTEP = "MN_TUTORIAL_NEXTSTEP";
    
    /// <summary>
    /// 广播 开启新手引导 展示正式版引导
    /// </summary>
    public static string MN_TUTORIAL_OPENTUTORIAL = "MN_TUTORIAL_OPENTUTORIAL";

    /// <summary>
    /// 监听 开始播放新手引导
    /// </summary>
    public static string MN_TUTORIAL_START = "MN_TUTORIAL_START";

    /// <summary>
    /// 监听 记录播放完成游戏
    /// </summary>
    public static string MN_TUTORIAL_RECORD = "MN_TUTORIAL_RECORD";

    /// <summary>
    /// 监听 播放完成新手引导
    /// </summary>
    public static string MN_TUTORIAL_END = "MN_TUTORIAL_END";
    


    /// <summary>
    /// 广播 老板Npc的图片Image
    /// </summary>
    public static string MN_Tutorial_NPCBuy = "MN_Tutorial_NPCBuy";

    #endregion
}
