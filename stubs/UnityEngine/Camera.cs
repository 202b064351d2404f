// Stand-in for the Unity engine (not the engine): an orthographic Camera, Screen, SystemInfo and RectTransformUtility.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An orthographic camera looking down its forward axis (+z without rotation). The conversions
    /// use its transform, orthographicSize, aspect and the Screen size; nothing is rendered.
    /// </summary>
    public class Camera : Behaviour
    {
        float? m_Aspect;

        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.474509805f, 0f);
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        /// <summary>Width over height; the screen's until set.</summary>
        public float aspect
        {
            get => m_Aspect ?? (float)Screen.width / Screen.height;
            set => m_Aspect = value;
        }

        /// <summary>Enabled cameras on active objects.</summary>
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (var cam in FindObjectsOfType<Camera>())
                    if (cam.enabled && cam.gameObject.activeInHierarchy) list.Add(cam);
                return list.ToArray();
            }
        }

        /// <summary>The first enabled camera tagged "MainCamera" on an active object, or else the first camera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] cams = allCameras;
                foreach (var cam in cams)
                    if (cam.gameObject.tag == "MainCamera") return cam;
                return cams.Length > 0 ? cams[0] : null;
            }
        }

        /// <summary>Camera space: right-handed, looking down -z.</summary>
        public Matrix4x4 cameraToWorldMatrix => Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f));

        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(transform.rotation), Vector3.one);
                Vector3 t = m.MultiplyPoint(-transform.position);
                m.m03 = t.x; m.m13 = t.y; m.m23 = t.z;
                m.m20 = -m.m20; m.m21 = -m.m21; m.m22 = -m.m22; m.m23 = -m.m23;
                return m;
            }
        }

        /// <summary>x, y in 0..1 across the view; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = worldToCameraMatrix.MultiplyPoint(position);
            return new Vector3(c.x / (2f * orthographicSize * aspect) + 0.5f, c.y / (2f * orthographicSize) + 0.5f, -c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var c = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, -position.z);
            return cameraToWorldMatrix.MultiplyPoint(c);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>A fixed portrait screen; the host may set another size (EngineHost.SetScreenSize).</summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in";
        public static string deviceName => System.Environment.MachineName;
        public static int systemMemorySize => (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int graphicsMemorySize => 0;
        public static int graphicsShaderLevel => 0;
    }

    /// <summary>
    /// Screen and rectangle conversions. A null camera means an overlay canvas, where screen
    /// pixels are world units. Rotation of the rectangle is ignored.
    /// </summary>
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            if (rect == null) return false;
            float z = rect.position.z;
            if (cam == null) worldPoint = new Vector3(screenPoint.x, screenPoint.y, z);
            else
            {
                Vector3 w = cam.ScreenToWorldPoint(screenPoint);
                worldPoint = new Vector3(w.x, w.y, z);
            }
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world)) return false;
            Vector3 d = world - rect.position, s = rect.lossyScale;
            localPoint = new Vector2(s.x != 0f ? d.x / s.x : 0f, s.y != 0f ? d.y / s.y : 0f);
            return true;
        }
    }
}
