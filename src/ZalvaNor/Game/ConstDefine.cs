namespace ZalvaNor.Game
{
    /// <summary>
    /// Values the config tables are written with; stored as ints in the tables, so they are
    /// explicit.
    /// </summary>
    public static class ConstDefine
    {
        /// <summary>
        /// NPCOrder.Type
        /// </summary>
        public enum OrderType
        {
            /// <summary>
            /// 顺序购物订单，每个只出现一次
            /// </summary>
            SEQUENCE_PURCHASE = 1,
            /// <summary>
            /// 循环购物订单
            /// </summary>
            LOOP_PURCHASE = 2,
            /// <summary>
            /// 愤怒NPC
            /// </summary>
            ANGRY_NPC = 3,
            /// <summary>
            /// 聊天NPC
            /// </summary>
            CHAT_NPC = 4,
            /// <summary>
            /// 大鹅
            /// </summary>
            BUY_GOOSE = 5,
            /// <summary>
            /// 万元户
            /// </summary>
            RICH_MAN = 6,
            /// <summary>
            /// 打方块的NPC
            /// </summary>
            TETRIS = 7,
            /// <summary>
            /// 只和店主聊天的NPC
            /// </summary>
            ONLY_CHAT_NPC = 8,
        }

        /// <summary>
        /// Param5[0] of a chat order's trigger.
        /// </summary>
        public enum NPCChatOrderType
        {
            /// <summary>
            /// 店里的购物NPC发起聊天
            /// </summary>
            CLIENT_INITIATIVE = 1,
            /// <summary>
            /// 聊天NPC自己进店
            /// </summary>
            NPC_INITIATIVE = 2,
        }

        /// <summary>
        /// Param2[1] of an enter-and-patrol state: the head icon it shows and the state a tap on it
        /// switches to.
        /// </summary>
        public enum NPCGameType
        {
            /// <summary>
            /// 购买图标，去柜台
            /// </summary>
            PLAY_TETRIS_GAME = 1,
            /// <summary>
            /// 省略号，聊天
            /// </summary>
            CHAT_BEFORE_PURCHASE = 2,
            /// <summary>
            /// 游戏图标，打方块
            /// </summary>
            RICH_MAN_TETRIS = 3,
        }
    }
}
