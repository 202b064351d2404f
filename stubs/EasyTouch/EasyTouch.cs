// Stand-in for the EasyTouch input plug-in (not that library): the tap events, gesture and picking
// settings this game calls. There is no touch screen: the host raises a tap with EasyTouch.RaiseTap.
using System.Collections.Generic;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        /// <summary>The 2D object under the finger, or null.</summary>
        public GameObject pickedObject;
        /// <summary>Screen position of the tap.</summary>
        public Vector2 position;
    }

    public class EasyTouch
    {
        public delegate void SimpleTapHandler(Gesture gesture);

        public static event SimpleTapHandler On_SimpleTap;
        public static event SimpleTapHandler On_SimpleTapEveryOnce;

        private static bool s_enabled;
        private static LayerMask s_pickableLayer;
        private static bool s_enableUIDetection;
        private static bool s_uiCompatibility;
        private static readonly List<Camera> s_cameras = new List<Camera>();

        static EasyTouch()
        {
            Clear();
            EngineHost.ResetDone += Clear;
        }

        private static void Clear()
        {
            On_SimpleTap = null;
            On_SimpleTapEveryOnce = null;
            s_enabled = true;
            s_pickableLayer = -1; // every layer
            s_enableUIDetection = true;
            s_uiCompatibility = true;
            s_cameras.Clear();
        }

        public static void SetEnabled(bool enable) { s_enabled = enable; }

        public static LayerMask Get2DPickableLayer() { return s_pickableLayer; }
        public static void Set2DPickableLayer(LayerMask mask) { s_pickableLayer = mask; }

        /// <summary>Adds a camera that taps also pick through (besides the main camera).</summary>
        public static void AddCamera(Camera cam, bool guiCamera)
        {
            if (!s_cameras.Contains(cam)) s_cameras.Add(cam);
        }

        public static void RemoveCamera(Camera cam) { s_cameras.Remove(cam); }

        // Stored only: the stand-in has no UI raycasting.
        public static bool GetEnableUIDetection() { return s_enableUIDetection; }
        public static void SetEnableUIDetection(bool value) { s_enableUIDetection = value; }
        public static bool GetUIComptability() { return s_uiCompatibility; }
        public static void SetUICompatibily(bool value) { s_uiCompatibility = value; }

        /// <summary>
        /// Host side (the part a finger plays): raises one tap at a screen position, On_SimpleTap then
        /// On_SimpleTapEveryOnce, with one Gesture whose picked object is the topmost 2D collider on a
        /// pickable layer under the point (through the main camera and the added cameras). Does nothing
        /// while EasyTouch is disabled.
        /// </summary>
        public static void RaiseTap(Vector2 screenPosition)
        {
            if (!s_enabled) return;
            var gesture = new Gesture { pickedObject = Pick(screenPosition), position = screenPosition };
            On_SimpleTap?.Invoke(gesture);
            On_SimpleTapEveryOnce?.Invoke(gesture);
        }

        private static GameObject Pick(Vector2 screenPosition)
        {
            var cameras = new List<Camera>(s_cameras);
            cameras.Insert(0, Camera.main);
            int mask = s_pickableLayer;
            GameObject best = null;
            int bestOrder = 0;
            float bestZ = 0f;
            foreach (var cam in cameras)
            {
                if (cam == null) continue;
                Vector2 world = cam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
                foreach (var hit in Physics2D.OverlapCircleAll(world, 0.001f))
                {
                    var go = hit.gameObject;
                    if ((mask & (1 << go.layer)) == 0) continue;
                    // Topmost: higher sprite sorting order, then nearer the camera (smaller z).
                    var sr = go.GetComponent<SpriteRenderer>();
                    int order = sr != null ? sr.sortingOrder : 0;
                    float z = go.transform.position.z;
                    if (best == null || order > bestOrder || (order == bestOrder && z < bestZ))
                    {
                        best = go;
                        bestOrder = order;
                        bestZ = z;
                    }
                }
            }
            return best;
        }
    }
}
