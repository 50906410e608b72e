// Stand-in for the engine's 2D physics: BoxCollider2D and CircleCollider2D (axis-aligned, rotation ignored),
// Rigidbody2D moved by its velocity, queries by layer mask (GameObject.layer), and OnTriggerEnter2D when a
// trigger collider starts overlapping another (one of the two with a Rigidbody2D, as in the engine).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        /// <summary>A force over one fixed step, on a body of unit mass.</summary>
        public void AddForce(Vector2 f) { velocity += f * Time.fixedDeltaTime; }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal Vector2 Center => transform.position;
        internal abstract Vector2 HalfExtents { get; }
        internal virtual float Radius => -1;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 HalfExtents { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Radius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal override Vector2 HalfExtents => new Vector2(Radius, Radius);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() { s_Touching.Clear(); gravity = new Vector2(0, -9.81f); }

        static IEnumerable<Collider2D> Colliders(int mask) =>
            Host.Objects.ToList().Where(g => g.activeInHierarchy && (mask & (1 << g.layer)) != 0)
                .SelectMany(g => g.m_Components.OfType<Collider2D>()).Where(c => c.enabled);

        // Shape overlap: a query box (half extents h) or circle (radius r > 0) at p, against a collider.
        internal static bool Overlaps(Collider2D c, Vector2 p, Vector2 h, float r)
        {
            Vector2 cc = c.Center;
            if (c.Radius >= 0)
            {
                float cr = c.Radius;
                if (r > 0) return (cc - p).sqrMagnitude <= (cr + r) * (cr + r);
                Vector2 q = new Vector2(Mathf.Clamp(cc.x, p.x - h.x, p.x + h.x), Mathf.Clamp(cc.y, p.y - h.y, p.y + h.y));
                return (cc - q).sqrMagnitude <= cr * cr;
            }
            Vector2 ch = c.HalfExtents;
            if (r > 0)
            {
                Vector2 q = new Vector2(Mathf.Clamp(p.x, cc.x - ch.x, cc.x + ch.x), Mathf.Clamp(p.y, cc.y - ch.y, cc.y + ch.y));
                return (p - q).sqrMagnitude <= r * r;
            }
            return Math.Abs(cc.x - p.x) <= ch.x + h.x && Math.Abs(cc.y - p.y) <= ch.y + h.y;
        }

        static bool Overlaps(Collider2D a, Collider2D b) => b.Radius >= 0 ? Overlaps(a, b.Center, Vector2.zero, b.Radius) : Overlaps(a, b.Center, b.HalfExtents, 0);

        // A swept shape (point, box half extents h or circle radius r) along dir, against a collider: the distance of first contact.
        static bool Sweep(Collider2D c, Vector2 o, Vector2 dir, float maxDist, Vector2 h, float r, out float dist)
        {
            dist = 0;
            if (r > 0 ? Overlaps(c, o, Vector2.zero, r) : Overlaps(c, o, h, 0)) return true;
            Vector2 cc = c.Center;
            if (c.Radius >= 0 && (r > 0 || h == Vector2.zero))
            {
                float R = c.Radius + Math.Max(r, 0);
                Vector2 m = o - cc;
                float b = Vector2.Dot(m, dir), cq = m.sqrMagnitude - R * R;
                if (cq > 0 && b > 0) return false;
                float disc = b * b - cq;
                if (disc < 0) return false;
                dist = -b - (float)Math.Sqrt(disc);
                if (dist < 0) dist = 0;
                if (dist > maxDist) return false;
                return true;
            }
            Vector2 e = (c.Radius >= 0 ? new Vector2(c.Radius, c.Radius) : c.HalfExtents) + (r > 0 ? new Vector2(r, r) : h);
            float tmin = 0, tmax = maxDist;
            for (int i = 0; i < 2; i++)
            {
                float oi = o[i], di = dir[i], lo = cc[i] - e[i], hi = cc[i] + e[i];
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) tmin = t1;
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            dist = tmin;
            return true;
        }

        static RaycastHit2D[] Cast(Vector2 o, Vector2 dir, float distance, int mask, Vector2 h, float r)
        {
            float len = dir.magnitude;
            dir = len > 0 ? dir / len : Vector2.zero;
            if (float.IsInfinity(distance) || distance > 1e6f) distance = 1e6f;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders(mask))
                if (Sweep(c, o, dir, distance, h, r, out float d))
                    hits.Add(new RaycastHit2D { collider = c, distance = d, point = o + dir * d });
            return hits.OrderBy(x => x.distance).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, layerMask, Vector2.zero, 0).FirstOrDefault();
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) => Cast(start, end - start, (end - start).magnitude, layerMask, Vector2.zero, 0).FirstOrDefault();
        /// <summary>
        /// The angle argument is ignored and the box stays axis-aligned, unlike Unity, which
        /// rotates the cast box by it.
        /// </summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, layerMask, size / 2, 0).FirstOrDefault();
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, layerMask, Vector2.zero, radius).FirstOrDefault();
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, layerMask, Vector2.zero, radius);
        /// <summary>
        /// The angle is ignored here too, so the box is axis-aligned, unlike Unity.
        /// </summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) => Colliders(layerMask).FirstOrDefault(c => Overlaps(c, point, size / 2, 0));
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) => Colliders(layerMask).FirstOrDefault(c => Overlaps(c, point, Vector2.zero, radius));
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) => Colliders(layerMask).Where(c => Overlaps(c, point, Vector2.zero, radius)).ToArray();
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => Colliders(layerMask).FirstOrDefault(c => Overlaps(c, point, Vector2.zero, 0));

        /// <summary>One physics step: bodies move by their velocity (gravity on dynamic ones), then trigger messages.</summary>
        internal static void Simulate(float dt)
        {
            foreach (GameObject g in Host.Objects.ToList())
            {
                if (!g.activeInHierarchy) continue;
                Rigidbody2D rb = g.GetComponent<Rigidbody2D>();
                if (rb == null) continue;
                // Gravity applies to every body with a Rigidbody2D, since this stub has no body
                // type, unlike Unity, where kinematic and static bodies get none.
                rb.velocity += gravity * rb.gravityScale * dt;
                // The body jumps to its new position with no collision response, so it passes
                // through solid colliders, unlike Unity, which stops dynamic bodies at them.
                rb.position += rb.velocity * dt;
            }
            var all = Colliders(AllLayers).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (Overlaps(a, b)) now.Add((a, b));
                }
            // Only enter messages are sent. Nothing goes out while a pair stays overlapped or
            // after it separates, unlike Unity's OnTriggerStay2D and OnTriggerExit2D, and solid
            // contacts send no OnCollisionEnter2D.
            foreach (var p in now) if (!s_Touching.Contains(p)) { Notify(p.Item1, p.Item2, "OnTriggerEnter2D"); Notify(p.Item2, p.Item1, "OnTriggerEnter2D"); }
            s_Touching = now;
        }

        static void Notify(Collider2D self, Collider2D other, string message)
        {
            if (!self || !other) return;
            foreach (MonoBehaviour mb in self.gameObject.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Host.Send(mb, message, other);
        }
    }
}
