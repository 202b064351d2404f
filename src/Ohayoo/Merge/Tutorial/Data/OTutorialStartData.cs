using System.Collections.Generic;

namespace Ohayoo.Merge.Tutorial.Data
{
    /// <summary>
    /// Main panel buttons that a step brings out.
    /// </summary>
    public class OTutorialStartData
    {
        /// <summary>
        /// The buttons are brought out again when the tutorial resumes after this step.
        /// </summary>
        public bool onReStart;

        /// <summary>
        /// Entries "BtnRootItemName;extra", sent as MN_MainPanel_ShowBtn.
        /// </summary>
        public List<string> ActivateDisplayButton = new List<string>();

        public float delay;
    }
}
