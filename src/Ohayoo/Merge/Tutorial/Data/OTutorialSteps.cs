using System.Collections.Generic;

namespace Ohayoo.Merge.Tutorial.Data
{
    /// <summary>
    /// One step of a tutorial: when it shows, what it shows and which event finishes it.
    /// </summary>
    public class OTutorialSteps
    {
        public int index;

        /// <summary>
        /// Step number reported to BI; 0 is not reported.
        /// </summary>
        public int tutorial_index;

        public string step_name;

        public string step_des;

        /// <summary>
        /// time: shown as soon as it is reached; any other value waits, hidden, for
        /// MN_TUTORIAL_NEXTSTEP.
        /// </summary>
        public TutorialTrigger.TriggerType trigger_type;

        public ETutorialStepFinishType finish_type;

        /// <summary>
        /// Seconds before the step fades in and takes clicks.
        /// </summary>
        public float delay;

        /// <summary>
        /// When above 0, the step goes on by itself after this many seconds.
        /// </summary>
        public float duration;

        /// <summary>
        /// Alpha of the mask behind the step.
        /// </summary>
        public float mask_transparent;

        public bool canBreak;

        public bool canFinish;

        public bool continueMove;

        public bool resetFlage;

        /// <summary>
        /// Pauses every NPC but the tutorial's own while the step shows.
        /// </summary>
        public bool lockNPC;

        public bool isLocked;

        public bool isUIButton;

        public bool onSecene;

        /// <summary>
        /// Name of the NPC whose purchase finishes a TS_NPC_Buy step ({0} = the tutorial's NPC);
        /// empty: any NPC.
        /// </summary>
        public string waiteNPCShowBuy = string.Empty;

        /// <summary>
        /// UI paths under the GuiRoot objects, copied above the mask.
        /// </summary>
        public List<string> unLocked_obj = new List<string>();

        public List<OTutorialArrows> arrows = new List<OTutorialArrows>();

        public List<OTutorialSceneItem> sceneItemList = new List<OTutorialSceneItem>();

        public OTutorialDialog dialog;

        public OTutorialHand oTutorialHand;

        public OTutorialDynamic tutorialDynamic;

        public OTutorialStartData tutorialStartData;
    }
}
