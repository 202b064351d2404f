namespace Ohayoo.Merge.Tutorial.Data
{
    /// <summary>
    /// A board cell pointed at by the hand or cut out of the scene mask.
    /// </summary>
    public class OTutorialCells
    {
        public float hand_delay;

        public float hand_duration;

        public float cell_scale_x;

        public float cell_scale_y;

        public float cell_offset_x;

        public float cell_offset_y;
    }
}
