using UnityEngine;
using UnityEngine.UI;

namespace ZalvaNor.Game
{
    /// <summary>
    /// Moves the content of worldMap so that a chosen item sits at the centre of the scroll view.
    /// </summary>
    public class LocationScrollRect : MonoBehaviour
    {
        public ScrollRect worldMap;

        /// <summary>
        /// The content position that brings the target's pivot to the scroll view's pivot; the
        /// current position when there is no target.
        /// </summary>
        public Vector2 CenterPoint(RectTransform target)
        {
            RectTransform content = worldMap.content;
            if (!target)
            {
                return content.anchoredPosition;
            }
            Vector2 offset = worldMap.transform.position - target.position;
            return content.anchoredPosition + offset;
        }

        public void SetRectToPos(Vector2 pos)
        {
            worldMap.content.anchoredPosition = pos;
        }
    }
}
