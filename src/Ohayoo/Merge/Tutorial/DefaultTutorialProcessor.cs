using Ohayoo.Merge.Tutorial.Data;

namespace Ohayoo.Merge.Tutorial
{
    /// <summary>
    /// Runs the steps in index order from the start index. One instance serves every tutorial, so
    /// OnStart sets it up afresh.
    /// </summary>
    public class DefaultTutorialProcessor : ITutorialProcessor
    {
        private TutorialView m_view;

        private int m_nextIndex;

        public void OnStart(TutorialView view, int startIndex)
        {
            m_view = view;
            m_nextIndex = startIndex;
        }

        public int StepToNext()
        {
            return m_nextIndex++;
        }

        /// <summary>
        /// The view stays active from one shown step to the next, so its OnEnable does not run
        /// again; the step fades in here instead.
        /// </summary>
        public void OnLoadStep(OTutorialSteps step)
        {
            if (m_view != null)
            {
                m_view.TutorialViewOnEnable();
            }
        }

        /// <summary>
        /// Removes what the last step copied, moved or pointed at (the view only hides it between
        /// steps).
        /// </summary>
        public void OnClearStep()
        {
            if (m_view != null)
            {
                m_view.ClearMask();
            }
        }

        public void OnEnd()
        {
        }
    }
}
