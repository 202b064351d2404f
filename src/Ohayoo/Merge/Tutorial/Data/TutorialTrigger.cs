namespace Ohayoo.Merge.Tutorial.Data
{
    public class TutorialTrigger
    {
        public enum TriggerType
        {
            /// <summary>
            /// 到达即显示
            /// </summary>
            time = 0,
            /// <summary>
            /// 隐藏等待 MN_TUTORIAL_NEXTSTEP
            /// </summary>
            message = 1,
        }
    }
}
