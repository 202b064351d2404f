namespace Ohayoo.RDCenter.Base.Runtime
{
    public enum PanelType
    {
        /// <summary>
        /// 游戏中的操作面板
        /// </summary>
        PanelPlay,
    }
}
