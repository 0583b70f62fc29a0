// Stand-in for the engine's Camera (UnityEngine): state, plus screen/viewport/world conversions on a plain mapping.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f, depth;
        public bool orthographic;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int cullingMask = -1;

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in Object.FindObjectsOfType<Camera>())
                {
                    if (!c.enabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }
        public static Camera[] allCameras
        {
            get
            {
                var l = new List<Camera>();
                foreach (var c in Object.FindObjectsOfType<Camera>()) if (c.enabled) l.Add(c);
                return l.ToArray();
            }
        }
        public float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;

        float HalfHeight(float z) => orthographic ? orthographicSize : System.Math.Abs(z) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(l.z), w = h * aspect;
            return new Vector3(h == 0 ? 0.5f : l.x / w * 0.5f + 0.5f, h == 0 ? 0.5f : l.y / h * 0.5f + 0.5f, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z), w = h * aspect;
            return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2f * w, (v.y - 0.5f) * 2f * h, v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(Screen.width == 0 ? 0 : s.x / Screen.width, Screen.height == 0 ? 0 : s.y / Screen.height, s.z);
    }
}
