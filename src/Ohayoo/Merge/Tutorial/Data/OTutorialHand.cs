namespace Ohayoo.Merge.Tutorial.Data
{
    /// <summary>
    /// The pointing hand of a step.
    /// </summary>
    public class OTutorialHand
    {
        public float delay;

        public float offset_x;

        public float offset_y;

        public float rotationX;

        public float rotationY;

        public float rotationZ;

        /// <summary>
        /// Sprite in the TutorialPanel atlas; empty: the arrow is shown instead.
        /// </summary>
        public string sprite = string.Empty;

        /// <summary>
        /// The hand follows the copied button.
        /// </summary>
        public bool autoTrackButton;
    }
}
