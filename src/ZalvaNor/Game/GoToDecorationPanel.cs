using Ohayoo.RDCenter.uGUI;
using UnityEngine.UI;

namespace ZalvaNor.Game
{
    /// <summary>
    /// Redirect opened by RackItemPanel when goods need a decoration first: names the decoration and
    /// takes the player to it in the rack panel.
    /// </summary>
    public class GoToDecorationPanel : UIViewBase
    {
        public Text infoText;

        /// <summary>
        /// 装饰物id
        /// </summary>
        private int decorationId;

        protected override void OnViewOpen()
        {
            this.decorationId = uiWindow.GetUserData().userID;
            var cfgData = Game.Instance.GetModule<DecorationsModule>().GetDecorationFromConfigById(this.decorationId);
            infoText.text = OStringTable.GetString(StringKey.TID_DECORATION_LOCKED, cfgData.Name);
        }

        protected override void OnViewClose()
        {
        }

        /// <summary>
        /// Closes the asking panel (its asset key is the userString) and this one, then opens the rack
        /// panel on the decoration.
        /// </summary>
        public void OnClickGo()
        {
            OhayooUGUI.ClosePanelUIWindow(uiWindow.GetUserData().userString);
            uiWindow.CloseMyself();
            Game.Instance.GetModule<DecorationsModule>().GoToSelectDecoration(this.decorationId);
        }
    }
}
