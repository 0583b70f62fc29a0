// Stand-in for the engine's 2D physics (UnityEngine): bodies move by velocity, colliders overlap by world bounds, static and kinematic colliders stop dynamic bodies.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum CollisionDetectionMode2D { None = 0, Discrete = 0, Continuous = 1 }

    public class PhysicsMaterial2D : Object
    {
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// centerOfMass stays at the local origin unless set, while Unity computes it from the
        /// attached colliders.
        /// </summary>
        public Vector2 velocity, centerOfMass;
        public float angularVelocity, drag, angularDrag = 0.05f, gravityScale = 1f, mass = 1f;
        public bool isKinematic;
        public CollisionDetectionMode2D collisionDetectionMode;
        Vector2 force, movePos; float torque; bool moving;

        public Vector2 position { get => transform.position; set { var p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); } }
        public Vector2 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        // Rotational inertia from the attached colliders' local sizes (box: m(w²+h²)/12, circle: m r²/2).
        float inertia
        {
            get
            {
                float i = 0f;
                foreach (var c in GetComponentsInChildren<Collider2D>())
                {
                    if (c.attachedRigidbody != this) continue;
                    var s = c.LocalSize();
                    // Each collider adds inertia about its own center using the whole mass, and
                    // non-circles count as their local bounding box; Unity derives inertia from
                    // the actual shapes and their positions relative to the center of mass.
                    i += c is CircleCollider2D cc ? mass * cc.radius * cc.radius / 2f : mass * (s.x * s.x + s.y * s.y) / 12f;
                }
                return i > 0f ? i : mass;
            }
        }
        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
        }
        public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) angularVelocity += t / inertia * Mathf.Rad2Deg; else torque += t;
        }
        public void AddForceAtPosition(Vector2 f, Vector2 pos, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(f, mode);
            var r = pos - worldCenterOfMass;
            AddTorque(r.x * f.y - r.y * f.x, mode);
        }
        public void MovePosition(Vector2 p) { movePos = p; moving = true; }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
                velocity *= 1f / (1f + dt * drag);
                angularVelocity += torque / inertia * Mathf.Rad2Deg * dt;
                angularVelocity *= 1f / (1f + dt * angularDrag);
            }
            force = Vector2.zero; torque = 0f;
            if (moving) { position = movePos; moving = false; }
            else if (velocity != Vector2.zero) position += velocity * dt;
            if (angularVelocity != 0f) transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody2D>(); if (rb != null) return rb; }
                return null;
            }
        }
        internal virtual IEnumerable<Vector2> LocalPoints() { yield return offset; }
        internal Vector2 LocalSize()
        {
            var b = new Bounds(offset, Vector3.zero);
            foreach (var p in LocalPoints()) b.Encapsulate(p);
            return b.size;
        }
        public Bounds bounds
        {
            get
            {
                bool first = true; var b = new Bounds();
                foreach (var p in LocalPoints())
                {
                    var w = transform.TransformPoint(p);
                    if (first) { b = new Bounds(w, Vector3.zero); first = false; } else b.Encapsulate(w);
                }
                if (first) b = new Bounds(transform.position, Vector3.zero);
                var c = b.center; c.z = transform.position.z; b.center = c;
                var e = b.extents; e.z = 0f; b.extents = e;
                return b;
            }
        }
        // Whether a world point lies inside the outline (even-odd rule over its points).
        internal bool Contains(Vector2 p)
        {
            var w = new List<Vector2>();
            foreach (var q in LocalPoints()) w.Add(transform.TransformPoint(q));
            bool inside = false;
            for (int i = 0, j = w.Count - 1; i < w.Count; j = i++)
                if ((w[i].y > p.y) != (w[j].y > p.y) && p.x < w[i].x + (p.y - w[i].y) * (w[j].x - w[i].x) / (w[j].y - w[i].y)) inside = !inside;
            return inside;
        }
        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override IEnumerable<Vector2> LocalPoints()
        {
            var h = size / 2f;
            yield return offset + new Vector2(-h.x, -h.y); yield return offset + new Vector2(h.x, -h.y);
            yield return offset + new Vector2(h.x, h.y); yield return offset + new Vector2(-h.x, h.y);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override IEnumerable<Vector2> LocalPoints()
        {
            // The circle is a 16-sided polygon here, so Contains misses the thin slivers between
            // its edges and the true circle Unity uses; under non-uniform scale it stretches into
            // an ellipse, where Unity scales the radius by the larger of the x and y scales.
            for (int i = 0; i < 16; i++)
            {
                float a = i * Mathf.PI / 8f;
                yield return offset + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * radius;
            }
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        Vector2[] pts = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        public Vector2[] points { get => (Vector2[])pts.Clone(); set => pts = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        internal override IEnumerable<Vector2> LocalPoints() { foreach (var p in pts) yield return offset + p; }
    }

    public class ContactPoint2D
    {
        public Vector2 point, normal, relativeVelocity;
        public float separation;
        public Collider2D collider, otherCollider;
        public Rigidbody2D rigidbody, otherRigidbody;
    }

    public class Collision2D
    {
        public Collider2D collider, otherCollider;
        public Rigidbody2D rigidbody, otherRigidbody;
        public ContactPoint2D[] contacts;
        public Vector2 relativeVelocity;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal, centroid;
        public float distance, fraction;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider == null ? null : rigidbody != null ? rigidbody.transform : collider.transform;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~4;
        // The project's physics settings: a space game, no gravity.
        public static Vector2 gravity = Vector2.zero;
        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();
        static readonly Dictionary<(Collider2D, Collider2D), (Collision2D, Collision2D)> collisions = new Dictionary<(Collider2D, Collider2D), (Collision2D, Collision2D)>();

        static Physics2D() { EngineHost.Resetting += () => { ignored.Clear(); contacts.Clear(); collisions.Clear(); gravity = Vector2.zero; }; }

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
        {
            if (a == null || b == null) return;
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); } else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }
        static List<Collider2D> Colliders(int mask)
        {
            var list = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.Live && (mask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            return list;
        }
        static bool Overlaps(Bounds b, Vector2 p) => p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
        static bool Overlaps(Bounds a, Bounds b) => a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;

        // Ray against an axis-aligned box (slab test); the ray may start inside (distance 0).
        static bool RayBox(Vector2 o, Vector2 d, Bounds b, float maxDist, out float dist, out Vector2 normal)
        {
            dist = 0f; normal = -d;
            if (Overlaps(b, o)) return true;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; normal = Vector2.zero;
            for (int i = 0; i < 2; i++)
            {
                float oi = o[i], di = d[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                var n = Vector2.zero; n[i] = di > 0 ? -1f : 1f;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; normal = n; }
                tmax = Math.Min(tmax, t2);
            }
            if (tmin > tmax || tmin < 0f || tmin > maxDist) return false;
            dist = tmin; return true;
        }
        static Bounds Grow(Bounds b, float r) { b.extents += new Vector3(r, r, 0f); return b; }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => CircleCast(origin, 0f, direction, distance, layerMask);
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end) => Linecast(start, end, DefaultRaycastLayers);
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) => Raycast(start, end - start, (end - start).magnitude, layerMask);
        /// <summary>
        /// Each collider is tested as its world axis-aligned box grown by the radius, and the hit
        /// point lies on that box; Unity casts against the actual shapes, so rotated or round
        /// colliders can be hit early, or where Unity would miss them.
        /// </summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D(); float bestDist = float.PositiveInfinity;
            var dir = direction.normalized;
            foreach (var c in Colliders(layerMask))
            {
                var b = c.bounds;
                if (!RayBox(origin, dir, Grow(b, radius), distance, out float d, out Vector2 n) || d >= bestDist) continue;
                if (radius == 0f && c.Contains(origin)) continue; // the project's "Queries Start In Colliders" is off: a ray or line misses the collider it starts in
                var centroid = origin + dir * d;
                var pt = (Vector2)b.ClosestPoint(centroid);
                if (radius > 0f && (centroid - pt).sqrMagnitude > 1e-8f) n = (centroid - pt).normalized;
                else if (n == Vector2.zero) n = -dir;
                bestDist = d;
                best = new RaycastHit2D { collider = c, point = pt, normal = n, centroid = centroid, distance = d, fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : d / distance };
            }
            return best;
        }
        /// <summary>
        /// Also box-based: a collider counts once its world bounds come within the radius, where
        /// Unity tests its real shape.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            var list = new List<Collider2D>();
            foreach (var c in Colliders(layerMask))
                if (((Vector2)c.bounds.ClosestPoint(point) - point).sqrMagnitude <= radius * radius) list.Add(c);
            return list.ToArray();
        }

        static bool Pairs(Collider2D a, Collider2D b, Rigidbody2D ra, Rigidbody2D rb)
        {
            if (ignored.Contains((a, b))) return false;
            if (ra == null && rb == null || ra == rb) return false;
            if (a.isTrigger || b.isTrigger) return true;
            return (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
        }

        static Collision2D MakeCollision(Collider2D self, Collider2D other, Bounds bs, Bounds bo)
        {
            var rs = self.attachedRigidbody; var ro = other.attachedRigidbody;
            Vector2 mn = Vector2.Max(bs.min, bo.min), mx = Vector2.Min(bs.max, bo.max), pt = (mn + mx) / 2f;
            // Normal along the axis of least penetration, pointing from the other collider to this one.
            Vector2 sep = (Vector2)(bs.center - bo.center), n = mx.x - mn.x < mx.y - mn.y ? new Vector2(sep.x >= 0 ? 1 : -1, 0) : new Vector2(0, sep.y >= 0 ? 1 : -1);
            Vector2 rel = (ro != null ? ro.velocity : Vector2.zero) - (rs != null ? rs.velocity : Vector2.zero);
            // One contact point, at the middle of the box overlap; Unity builds contacts from the
            // shapes and may report two.
            var cp = new ContactPoint2D { point = pt, normal = n, relativeVelocity = rel, separation = -Math.Min(mx.x - mn.x, mx.y - mn.y), collider = other, otherCollider = self, rigidbody = ro, otherRigidbody = rs };
            return new Collision2D { collider = other, otherCollider = self, rigidbody = ro, otherRigidbody = rs, contacts = new[] { cp }, relativeVelocity = rel };
        }

        // A dynamic body cannot go into a static or kinematic collider: it is moved out the shortest way, to within
        // the contact offset (so a body pressed against it stays in the same contact), and loses its velocity into it.
        const float ContactOffset = 0.01f;
        /// <summary>
        /// Two dynamic bodies are never held apart: they get collision messages but pass through
        /// each other, unlike Unity, which separates them.
        /// </summary>
        static bool Holds(Collider2D body, Collider2D wall)
        {
            var rb = body.attachedRigidbody; var rw = wall.attachedRigidbody;
            return rb != null && !rb.isKinematic && (rw == null || rw.isKinematic) && !body.isTrigger && !wall.isTrigger && !ignored.Contains((body, wall));
        }
        // The shortest way out of the wall's bounds, and how deep the body is in.
        static Vector2 Out(Bounds b, Bounds w, out float depth)
        {
            float[] ds = { w.max.x - b.min.x, b.max.x - w.min.x, w.max.y - b.min.y, b.max.y - w.min.y };
            int k = 0;
            for (int i = 1; i < 4; i++) if (ds[i] < ds[k]) k = i;
            depth = ds[k];
            return k < 2 ? new Vector2(k == 0 ? 1 : -1, 0) : new Vector2(0, k == 2 ? 1 : -1);
        }
        // However fast the step: a body that started it in contact moves only along or away from the wall (first pass),
        // any other stops where it meets the wall (second pass, on what is left of the step).
        static void Sweep(Collider2D body, Collider2D wall, Vector2 from, bool touching)
        {
            var rb = body.attachedRigidbody; Vector2 d = rb.position - from;
            Bounds b = body.bounds, w = wall.bounds, start = new Bounds(b.center - (Vector3)d, b.size);
            if (Overlaps(start, w) != touching) return;
            if (touching)
            {
                var n = Out(start, w, out _);
                rb.position -= n * Math.Min(0f, Vector2.Dot(d, n));
            }
            else if (RayBox(start.center, d.normalized, new Bounds(w.center, w.size + b.size), d.magnitude, out float t, out Vector2 face))
                rb.position = from + d.normalized * t - face * (ContactOffset / 2f);
        }
        // Moved out of one collider, a body is swept against the others, so one moved into it (an asteroid)
        // cannot push it through a wall.
        static void Hold(Collider2D body, Collider2D wall, Collider2D[] live)
        {
            if (!Holds(body, wall)) return;
            var rb = body.attachedRigidbody; var from = rb.position;
            var n = Out(body.bounds, wall.bounds, out float depth);
            if (depth > ContactOffset) rb.position += n * (depth - ContactOffset);
            foreach (bool touching in new[] { true, false })
                foreach (var w in live)
                    if (w != wall && Holds(body, w)) Sweep(body, w, from, touching);
            // Only the velocity into the wall is removed; no friction or bounce is applied,
            // whereas Unity's default physics material has friction.
            rb.velocity -= n * Math.Min(0f, Vector2.Dot(rb.velocity, n));
        }

        static void Send(Collider2D to, string msg, object arg)
        {
            if (to == null) return;
            var go = to.gameObject; var rb = to.attachedRigidbody;
            Deliver(go, msg, arg);
            if (rb != null && rb.gameObject != go) Deliver(rb.gameObject, msg, arg);
        }
        static void Deliver(GameObject go, string msg, object arg)
        {
            if (go == null) return;
            try { go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }

        public static bool Simulate(float step)
        {
            ignored.RemoveWhere(p => p.Item1 == null || p.Item2 == null);
            var from = new Dictionary<Rigidbody2D, Vector2>();
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
                if (rb != null && rb.gameObject.activeInHierarchy) { from[rb] = rb.position; rb.Step(step); }

            var live = Array.FindAll(Object.FindObjectsOfType<Collider2D>(), c => c.Live);
            foreach (bool touching in new[] { true, false })
                foreach (var c in live)
                    foreach (var w in live)
                        if (Holds(c, w)) Sweep(c, w, from[c.attachedRigidbody], touching);
            var cols = new List<(Collider2D c, Bounds b, Rigidbody2D rb)>();
            foreach (var c in live) cols.Add((c, c.bounds, c.attachedRigidbody));
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var (a, ba, ra) = cols[i]; var (b, bb, rb) = cols[j];
                    if (!Overlaps(ba, bb) || !Pairs(a, b, ra, rb)) continue;
                    now[contacts.ContainsKey((b, a)) ? (b, a) : (a, b)] = a.isTrigger || b.isTrigger;
                }

            var old = contacts; contacts = now;
            foreach (var kv in now)
            {
                var (a, b) = kv.Key; bool trig = kv.Value;
                bool stay = old.TryGetValue((a, b), out bool wasTrig) && wasTrig == trig;
                if (trig)
                {
                    string m = stay ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                    Send(a, m, b); Send(b, m, a);
                }
                else
                {
                    // Collisions send only Enter and Exit; Unity also sends OnCollisionStay2D
                    // every step while they touch.
                    if (!stay)
                    {
                        Bounds ba = a.bounds, bb = b.bounds;
                        var ca = MakeCollision(a, b, ba, bb); var cb = MakeCollision(b, a, bb, ba);
                        collisions[(a, b)] = (ca, cb);
                        Send(a, "OnCollisionEnter2D", ca); Send(b, "OnCollisionEnter2D", cb);
                    }
                    Hold(a, b, live); Hold(b, a, live);
                }
            }
            foreach (var kv in old)
            {
                var (a, b) = kv.Key;
                if (now.TryGetValue((a, b), out bool t) && t == kv.Value) continue;
                if (kv.Value) { Send(a, "OnTriggerExit2D", b); Send(b, "OnTriggerExit2D", a); }
                else
                {
                    collisions.TryGetValue((a, b), out var cc); collisions.Remove((a, b));
                    Send(a, "OnCollisionExit2D", cc.Item1 ?? new Collision2D { collider = b, otherCollider = a, contacts = new ContactPoint2D[0] });
                    Send(b, "OnCollisionExit2D", cc.Item2 ?? new Collision2D { collider = a, otherCollider = b, contacts = new ContactPoint2D[0] });
                }
            }
            // Always true, whereas Unity's Simulate returns false when it does not run the step.
            return true;
        }
    }
}
