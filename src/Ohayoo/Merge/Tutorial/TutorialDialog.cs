using Ohayoo.Merge.Tutorial.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Ohayoo.Merge.Tutorial
{
    /// <summary>
    /// 引导对话框: the step's text with the speaker on the left or right. The continue button is
    /// wired in the prefab to TutorialView.OnDialogNextClick.
    /// </summary>
    public class TutorialDialog : MonoBehaviour
    {
        public Text contentText;

        public GameObject leftAvatar;

        public GameObject rightAvatar;

        /// <summary>
        /// 点击继续
        /// </summary>
        public GameObject nextBtn;

        /// <summary>
        /// clickToContinue shows the continue button: the step ends on a click of the box.
        /// </summary>
        public void ShowDialog(OTutorialDialog dialog, bool clickToContinue)
        {
            contentText.text = dialog.GetText();
            if (leftAvatar)
            {
                leftAvatar.SetActive(dialog.avatar_pos == ETutorialAvatarPos.AP_Left);
            }
            if (rightAvatar)
            {
                rightAvatar.SetActive(dialog.avatar_pos == ETutorialAvatarPos.AP_Right);
            }
            if (nextBtn)
            {
                nextBtn.SetActive(clickToContinue);
            }
        }
    }
}
