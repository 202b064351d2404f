using Ohayoo.Merge.Tutorial.Data;

namespace Ohayoo.Merge.Tutorial
{
    /// <summary>
    /// Decides the order of a tutorial's steps and cleans up after each one.
    /// </summary>
    public interface ITutorialProcessor
    {
        void OnStart(TutorialView view, int startIndex);

        /// <summary>
        /// Index of the step to run next.
        /// </summary>
        int StepToNext();

        void OnLoadStep(OTutorialSteps step);

        void OnClearStep();

        /// <summary>
        /// Called before the last OnClearStep of the tutorial.
        /// </summary>
        void OnEnd();
    }
}
