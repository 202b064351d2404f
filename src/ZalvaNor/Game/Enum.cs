namespace ZalvaNor.Game
{
    /// <summary>
    /// Values are explicit, so stored numbers keep their meaning if members are reordered.
    /// </summary>
    public enum ItemEnum
    {
        /// <summary>
        /// 商品
        /// </summary>
        Merchandise = 0,
        /// <summary>
        /// 装饰物品
        /// </summary>
        Decoration = 1,
    } 

    public enum NPCBubbleChatType
    {
        ENTER,
        BUY_FINISH
    }

    public enum NPCDir
    {
        Left,
        Right,
    }

    /// <summary>
    /// 暂停NPC类型
    /// </summary>
    public enum NPCPauseType
    {
        /// <summary>
        /// 暂停并隐藏
        /// </summary>
        PAUSE_AND_HIDE,
        /// <summary>
        /// 只暂停
        /// </summary>
        ONLY_PAUSE,
    }

    public enum NPCRemoveReason
    {
        /// <summary>
        /// 离开场景
        /// </summary>
        LeaveScene,
    }

    /// <summary>
    /// Fired with the customer that was just created; T lets each system pass its own customer
    /// type.
    /// </summary>
    public delegate void OnNPCCreate<T>(T npc);

    /// <summary>
    /// Stages run in declared order, from locked to reward received, so comparisons on the
    /// underlying value follow progress.
    /// </summary>
    public enum PreTaskEnum
    {
        /// <summary>
        /// 前置任务未解锁
        /// </summary>
        Lock,

        /// <summary>
        /// 前置任务解锁
        /// </summary>
        UnLock,

        /// <summary>
        /// 前置任务完成，未领取奖励
        /// </summary>
        FinishNotReceive,

        /// <summary>
        /// 前置任务完成，已领取奖励
        /// </summary>
        FinishReceive,
    }

    /// <summary>
    /// Values are explicit, so each system keeps its number if members are reordered.
    /// </summary>
    public enum SystemType
    {
        /// <summary>
        /// 普通NPC系统
        /// </summary>
        NORMAL_NPC = 0,

        /// <summary>
        /// 货架系统
        /// </summary>
        RACK = 1,
    }
}
