using JacobGames.SuperInvoke;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using UnityEngine.UI;

namespace ZalvaNor.Game
{
    /// <summary>
    /// System tips: a short-lived panel "TopTip" in the "Top" layer showing the text (its user data
    /// "_".userString), also written to the log. A new tip replaces the one shown and starts the time
    /// again.
    /// </summary>
    public static class TopTip
    {
        private const string AssetKey = "TopTip";
        private const string LayerName = "Top";
        private const float ShowSeconds = 2f;

        private static IJob s_closeJob;

        /// <summary>
        /// text is already localised.
        /// </summary>
        public static void ShowSysTip(string text)
        {
            Debug.Log("TopTip: " + text);
            UIWindow window = OhayooUGUI.GetOrOpenPanelUIWindow(AssetKey, LayerName);
            window.GetUserData().userString = text;
            TopTipPanel panel = window.viewBehaviour as TopTipPanel;
            if (panel)
            {
                panel.Show(text);
            }
            if (s_closeJob != null)
            {
                s_closeJob.Kill();
            }
            s_closeJob = SuperInvoke.Run(ShowSeconds, () =>
            {
                s_closeJob = null;
                OhayooUGUI.ClosePanelUIWindow(AssetKey, -1, LayerName);
            });
        }
    }

    /// <summary>
    /// The view of the "TopTip" panel.
    /// </summary>
    public class TopTipPanel : UIViewBase
    {
        public Text tipText;

        protected override void OnViewOpen()
        {
            Show(uiWindow.GetUserData().userString);
        }

        protected override void OnViewClose()
        {
        }

        public void Show(string text)
        {
            tipText.text = text;
        }
    }
}
