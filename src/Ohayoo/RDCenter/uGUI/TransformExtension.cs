using UnityEngine;

namespace Ohayoo.RDCenter.uGUI
{
    public static class TransformExtension
    {
        /// <summary>
        /// The transform as a RectTransform; null when it is not one.
        /// </summary>
        public static RectTransform rectTransform(this Transform transform)
        {
            return transform as RectTransform;
        }
    }
}
