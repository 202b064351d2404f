using System.Collections.Generic;
using Ohayoo.RDCenter.uGUI;

namespace ZalvaNor.Game
{
    public static class GameUtility
    {
        /// <summary>
        /// True when every open window, in every layer, is one of assetKeys (as
        /// TutorialModule.CheckOnlyOpenPanelWindow), e.g. {"MainPanel", "BalancePanel"}: only the main
        /// screen is up.
        /// </summary>
        public static bool CheckOnlyOpenPanelWindow(List<string> assetKeys)
        {
            UIRoot uiRoot = UIRoot.Instance;
            if (!uiRoot)
            {
                return false;
            }
            int count = 0;
            foreach (UILayer layer in uiRoot.uiLayers)
            {
                foreach (UIWindow window in layer.GetWindowContainer().childWindows)
                {
                    if (!assetKeys.Contains(window.assetKey))
                    {
                        return false;
                    }
                    count++;
                }
            }
            return assetKeys.Count >= count;
        }
    }
}
