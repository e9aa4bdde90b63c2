// Stand-in for Unity's UnityEngine.Camera: perspective or orthographic projection from its transform,
// full-screen viewport (Screen.width x Screen.height); nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Maps points between screen pixels, the 0-to-1 viewport and world space from its transform,
    /// its field of view or orthographic size and its aspect, and casts rays through the near
    /// plane.
    /// </summary>
    public class Camera : Behaviour
    {
        float? m_aspect;
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float depth;

        public float aspect { get => m_aspect ?? (float)Screen.width / Screen.height; set => m_aspect = value; }
        /// <summary>
        /// This is always the whole screen in this stub, which has no viewport rect, unlike Unity's
        /// camera.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera[] allCameras =>
            World.objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>())
                .Where(c => c.enabled).OrderBy(c => c.depth).ToArray();

        // Half the view's height and width at distance z in front of the camera.
        Vector2 HalfSize(float z)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(h * aspect, h);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 half = HalfSize(v.z);
            var local = new Vector3((v.x * 2 - 1) * half.x, (v.y * 2 - 1) * half.y, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 half = HalfSize(local.z);
            if (half.y == 0) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3((local.x / half.x + 1) / 2, (local.y / half.y + 1) / 2, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
    }
}
