// Stand-in for the Unity engine: Camera (screen/viewport/world mapping from its transform), Screen, RectTransformUtility.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Maps points between screen, viewport and world space from the camera's transform, field of
    /// view and rect. It also casts screen rays onto RectTransform planes, and nothing is rendered.
    /// </summary>
    public static class Screen
    {
        /// <summary>
        /// Unity's Screen.width and height are read-only and report the window size, but here they
        /// are settable and start at 1280 by 720.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                return Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
            }
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public int renderCount { get; private set; }

        public int pixelWidth { get { return (int)(TargetWidth * rect.width); } }
        public int pixelHeight { get { return (int)(TargetHeight * rect.height); } }
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

        // Nothing is drawn; a render into a target texture leaves it cleared to the background colour.
        public void Render()
        {
            renderCount++;
            targetTexture?.Fill(backgroundColor);
        }

        // Camera space: x right, y up, z along the view direction; scale of the transform is ignored as in Unity.
        Vector3 CameraToWorld(Vector3 c) { return transform.position + transform.rotation * c; }
        Vector3 WorldToCamera(Vector3 w) { return Quaternion.Inverse(transform.rotation) * (w - transform.position); }
        float HalfHeightAt(float z) { return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0); }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hh = HalfHeightAt(v.z);
            return CameraToWorld(new Vector3((v.x * 2f - 1f) * hh * aspect, (v.y * 2f - 1f) * hh, v.z));
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 c = WorldToCamera(w);
            float hh = HalfHeightAt(c.z);
            if (hh == 0f) return new Vector3(0.5f, 0.5f, c.z);
            return new Vector3(c.x / (hh * aspect) * 0.5f + 0.5f, c.y / hh * 0.5f + 0.5f, c.z);
        }

        int TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(Div(s.x - rect.x * TargetWidth, pixelWidth), Div(s.y - rect.y * TargetHeight, pixelHeight), s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth + rect.x * TargetWidth, v.y * pixelHeight + rect.y * TargetHeight, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
        public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        // The ray through a screen point, from the near plane along the view.
        internal void ScreenRay(Vector2 s, out Vector3 origin, out Vector3 direction)
        {
            origin = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
            direction = orthographic ? transform.rotation * Vector3.forward : (ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane + 1f)) - origin).normalized;
        }
    }

    public static class RectTransformUtility
    {
        // A null camera means screen space: world units are pixels and the view runs along +z.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            Vector3 origin, dir;
            if (cam == null) { origin = new Vector3(screenPoint.x, screenPoint.y, -1000f); dir = Vector3.forward; }
            else cam.ScreenRay(screenPoint, out origin, out dir);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(dir, normal);
            if (Mathf.Approximately(denom, 0f)) return false;
            float t = Vector3.Dot(rect.position - origin, normal) / denom;
            worldPoint = origin + dir * t;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world)) return false;
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null) return false;
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world)) return false;
            // Inside the quad spanned by the world corners (0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right).
            Vector3 a = corners[0], u = corners[3] - corners[0], v = corners[1] - corners[0], p = world - a;
            float uu = Vector3.Dot(u, u), vv = Vector3.Dot(v, v);
            if (uu == 0f || vv == 0f) return false;
            float s = Vector3.Dot(p, u) / uu, t = Vector3.Dot(p, v) / vv;
            return s >= 0f && s <= 1f && t >= 0f && t <= 1f;
        }
    }
}
