using System;
using UnityEngine;
using UnityEngine.UI;

namespace RDCenter
{
    /// <summary>
    /// The loading screen's progress bar and percentage.
    /// </summary>
    public class LoadingView : MonoBehaviour
    {
        public Slider progressBar;
        public Text progressText;

        /// <summary>
        /// progress from 0 to 1.
        /// </summary>
        public void SetProgress(float progress)
        {
            if (progressBar != null)
            {
                progressBar.value = progress;
            }
            if (progressText != null)
            {
                progressText.text = Math.Round(progress * 100) + "%";
            }
        }
    }
}
