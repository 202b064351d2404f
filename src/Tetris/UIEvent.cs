namespace Tetris
{
    /// <summary>
    /// Members have implicit values, so inserting one shifts the numbers of all those after it.
    /// </summary>
    public enum UIEvent
    {
        /// <summary>
        /// 进入游戏状态
        /// </summary>
        ENTER_PLAY_STATE,
        /// <summary>
        /// Any code that stores these values as ints must be updated whenever a member is added.
        /// </summary>
        GET_SCORE_INFO,
        GAME_PAUSE,
        GAME_OVER,
        /// <summary>
        /// 清理数据
        /// </summary>
        CLEAR_DATA,
        /// <summary>
        /// 设置muie,是否开启特殊方块玩法
        /// </summary>
        SET_MUIE,
        REFRESH_SCORE,
        /// <summary>
        /// 显示弹框提示, 比如调整座椅提示
        /// </summary>
        SHOW_ALERT,
        SHOW_DIFFICULITY_PANEL,
        SHOW_DEFINED_PANEL,
        CAMERA_SHAKE,
    }
}
