namespace ZalvaNor.Game
{
    /// <summary>
    /// 前置任务
    /// </summary>
    public class PreTaskModule : GameModuleBase
    {
        /// <summary>
        /// 下一个任务ID，数据上报使用。No task is tracked yet, so it stays 0 (none).
        /// </summary>
        public int nextTaskId = 0;
    }
}
