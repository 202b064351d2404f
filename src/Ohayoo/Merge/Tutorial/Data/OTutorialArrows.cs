namespace Ohayoo.Merge.Tutorial.Data
{
    /// <summary>
    /// A target of a step, with its arrow and its mask cut-out.
    /// </summary>
    public class OTutorialArrows
    {
        /// <summary>
        /// "path" or "path;scaleX;scaleY" ({0} = the tutorial's NPC).
        /// </summary>
        public string ui_obj = string.Empty;

        /// <summary>
        /// Seconds after the arrow before it.
        /// </summary>
        public float delay;

        /// <summary>
        /// 0 hides the arrow.
        /// </summary>
        public float scale;

        public float angle;

        public float offset_x;

        public float offset_y;

        /// <summary>
        /// 0 means no cut-out.
        /// </summary>
        public float mask_scale_x;

        public float mask_scale_y;

        public float mask_offset_x;

        public float mask_offset_y;
    }
}
