/*
 * Entry points for a debug command tool. IsGMCommandEnable returns false, so Init returns before
 * SRDebug.Init, and the panel methods are empty.
 */
namespace ZalvaNor.Game
{
    public class GM
    {
        //初始化GM工具
        public static void Init()
        {
            if (!IsGMCommandEnable())
            {
                return;
            }
            SRDebug.Init();
        }


        public static void ShowGMPanel()
        {
        }
        public static void HideGMPanel()
        {
        }
        public static bool IsGMCommandEnable()
        {
            return false;
        }
        static System.Action<string> _ProcessLuaCommandFunc;
    }
}
