using UnityEngine;
using UnityEngine.UI;
using ZalvaNor.Game;
using static StartContent;

namespace Game.Tests
{
    /// <summary>
    /// Content of saving, panels, settings and audio, ads, the SDK, reporting, the GM tools and text:
    /// the award panel's button with its click sound and its label from the String table, and
    /// the age notice.
    /// </summary>
    public static partial class ShopFixture
    {
        public const string RightAgePanelPath = "NotAB/UI/Prefab/RightAgePanel";

        /// <summary>
        /// The shop and the stories (StoryContent) with this file's award panel and age notice:
        /// StartShop(ShopFixture.SystemContent).
        /// </summary>
        public static void SystemContent()
        {
            StoryContent();
            Register(PanelAddress("DialogueAwardsPanel"), AwardsPanelWithReceiveButton());
            Register(RightAgePanelPath, RightAgePanelPrefab());
        }

        /// <summary>
        /// The award panel of the stories with its "Receive" button (ButtonSound Normal) and the button's
        /// label, a TextStringTable with the key " TID_OFF_LINE_BUTTON " as typed in the editor.
        /// </summary>
        public static GameObject AwardsPanelWithReceiveButton()
        {
            GameObject go = DialogueAwardsPanelPrefab();
            GameObject receive = UIChild(go, "Receive");
            receive.AddComponent<Button>();
            receive.AddComponent<ButtonSound>().ButtonType = EButtonType.Normal;
            GameObject label = UIChild(receive, "Label");
            label.AddComponent<Text>();
            label.AddComponent<TextStringTable>().key = " TID_OFF_LINE_BUTTON ";
            return go;
        }

        /// <summary>Resources "NotAB/UI/Prefab/RightAgePanel": the age notice and its close button.</summary>
        public static GameObject RightAgePanelPrefab()
        {
            GameObject go = UIPrefab("RightAgePanel");
            go.AddComponent<Canvas>();
            go.AddComponent<RightAgePanel>();
            UIChild(go, "Close").AddComponent<Button>();
            return go;
        }
    }
}
