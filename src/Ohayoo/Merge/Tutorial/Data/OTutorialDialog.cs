namespace Ohayoo.Merge.Tutorial.Data
{
    /// <summary>
    /// The text box of a step, shown by TutorialDialog.
    /// </summary>
    public class OTutorialDialog
    {
        public ETutorialAvatarPos avatar_pos;

        public bool showDialog;

        /// <summary>
        /// Seconds before the box shows.
        /// </summary>
        public float delay;

        public string text = string.Empty;

        public string GetText()
        {
            return text;
        }
    }
}
