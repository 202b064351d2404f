using System.Collections.Generic;

namespace Ohayoo.Merge.Tutorial.Data
{
    /// <summary>
    /// Every tutorial's progress and the names of the finished ones, saved by TutorialModule under
    /// "TutorialModle_Data".
    /// </summary>
    public class TutorialProgressListData
    {
        public List<TutorialProgressData> progressList = new List<TutorialProgressData>();

        public List<string> finishedList = new List<string>();

        public void FinishTutorial(string name)
        {
            if (!finishedList.Contains(name))
            {
                finishedList.Add(name);
            }
        }

        public bool IsFinished(string name)
        {
            return finishedList.Contains(name);
        }

        /// <summary>
        /// Null when the tutorial has no saved progress.
        /// </summary>
        public TutorialProgressData GetTutorialData(string id)
        {
            return progressList.Find(data => data.id == id);
        }

        public void ClearTutorialData(string id)
        {
            progressList.RemoveAll(data => data.id == id);
        }

        public void SaveToData(string name, int nextStepIndex)
        {
            TutorialProgressData data = GetTutorialData(name);
            if (data == null)
            {
                data = new TutorialProgressData();
                data.id = name;
                progressList.Add(data);
            }
            data.currentIndex = nextStepIndex;
        }
    }
}
