/*
 * A rack decoration whose click opens RackPanel with userID 1 and unlocks the rack system. If
 * FinishedFixtutorial returns true, nothing happens beyond the base click.
 */
using UnityEngine;
using Ohayoo.RDCenter.uGUI;
namespace ZalvaNor.Game
{
    public class Rack : SceneDecoration
    {
        public bool CanClick = true;

        public override void OnClick(Vector2 pos)
        {
            base.OnClick(pos);
            OnRackClick();
        }

        public void OnRackClick()
        {
            if (Game.Instance.GetModule<TutorialModule>().FinishedFixtutorial())
            {
                return;
            }
            var rackPanel = OhayooUGUI.GetOrOpenPanelUIWindow("RackPanel", "Normal").GetUserData("_", true);
            rackPanel.userID = 1;
            SystemUnlockModule systemUnlockModule = Game.Instance.GetModule<SystemUnlockModule>();
            systemUnlockModule.UnlockSystem(SystemType.RACK);
        }
    }
}
