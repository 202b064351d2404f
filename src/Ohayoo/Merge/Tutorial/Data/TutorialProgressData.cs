namespace Ohayoo.Merge.Tutorial.Data
{
    /// <summary>
    /// Saved progress of one unfinished tutorial.
    /// </summary>
    public class TutorialProgressData
    {
        public string id;

        /// <summary>
        /// Index of the next step to run.
        /// </summary>
        public int currentIndex;
    }
}
