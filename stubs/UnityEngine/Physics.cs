// Stand-in for the engine's 3D physics (UnityEngine): colliders hold their state; Physics.Raycast tests box bounds.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                var h = size / 2f; var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
                return b;
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        /// <summary>
        /// Each collider is tested by its world axis-aligned bounds, while Unity tests the real
        /// shape, so rays can hit a rotated box's empty corners.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var d = direction.normalized;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds; if (b.Contains(origin)) continue;
                float tmin = 0f, tmax = maxDistance; bool hit = true;
                for (int i = 0; i < 3 && hit; i++)
                {
                    if (System.Math.Abs(d[i]) < 1e-9f) { hit = origin[i] >= b.min[i] && origin[i] <= b.max[i]; continue; }
                    float t1 = (b.min[i] - origin[i]) / d[i], t2 = (b.max[i] - origin[i]) / d[i];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    tmin = System.Math.Max(tmin, t1); tmax = System.Math.Min(tmax, t2);
                    hit = tmin <= tmax;
                }
                if (hit) return true;
            }
            return false;
        }
    }
}
