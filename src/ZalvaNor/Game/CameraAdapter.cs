/*
 * Sets the orthographic size of targetCamera on Awake so that a world width of size.x exactly
 * fills the screen at any aspect ratio.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
    public class CameraAdapter : MonoBehaviour
    {
        private Rect rect
        {
            get
            {
                return new Rect(transform.position.x, transform.position.y, size.x, size.y);
            }
        }

        public Vector2 size;
        public Camera targetCamera;

        private void Awake()
        {
            FitCamera();
        }


        public void FitCamera()
        {
            var screenAspect = (float)Screen.width / Screen.height;
            // These steps reduce to orthographicSize = size.x / (2 × aspect). For example, size.x
            // 10 at 16:9 gives about 2.81, so the visible width is 2 × 2.81 × 1.778 ≈ 10.
            var targetWidth = size.y * screenAspect / size.x;
            var scale = size.y / targetWidth;

            targetCamera.orthographicSize = scale / 2;
        }
    }
}
