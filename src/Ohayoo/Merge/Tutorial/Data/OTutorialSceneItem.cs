namespace Ohayoo.Merge.Tutorial.Data
{
    /// <summary>
    /// Scene objects copied above the mask on a scene step.
    /// </summary>
    public class OTutorialSceneItem
    {
        /// <summary>
        /// Scene paths separated by ';' ({0} = the tutorial's NPC).
        /// </summary>
        public string scene_obj = string.Empty;

        public float delay;
    }
}
