using System.Collections.Generic;

namespace Ohayoo.Merge.Tutorial.Data
{
    /// <summary>
    /// One tutorial, read from its file Assets/ABAsset/Config/&lt;id&gt;.json by OGameConfigManager.
    /// </summary>
    public class OTutorial
    {
        /// <summary>
        /// The tutorial's name (its file name); progress is saved and finished under it.
        /// </summary>
        public string id;

        public bool isShowSkip;

        /// <summary>
        /// When MN_TUTORIAL_RECORD is sent: at the start or at the end of the tutorial.
        /// </summary>
        public ETutorialRecordTime recordTime;

        /// <summary>
        /// false: an unfinished tutorial resumes at the saved step. true: the saved step is run
        /// through the step flags (canFinish, canBreak, resetFlage, continueMove) to find where to
        /// start again, and the saved progress is dropped.
        /// </summary>
        public bool reStartNotFinish;

        /// <summary>
        /// Step indexes run from 0 without gaps.
        /// </summary>
        public List<OTutorialSteps> steps = new List<OTutorialSteps>();
    }
}
