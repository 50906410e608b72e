// Stand-in for the engine's 2D physics: BoxCollider2D and CircleCollider2D (axis-aligned, rotation ignored),
// Rigidbody2D moved by its velocity, queries by layer mask (GameObject.layer), and OnTriggerEnter2D/Exit2D when a
// trigger collider starts or stops overlapping another (one of the two with a Rigidbody2D, as in the engine).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];
        static LayerMask() { s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI"; }
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        /// <summary>Host: names a layer, as the project's tag manager would.</summary>
        public static void SetLayerName(int layer, string name) { s_Names[layer] = name; }
        public static int NameToLayer(string name) => Array.IndexOf(s_Names, name);
        public static string LayerToName(int layer) => s_Names[layer] ?? "";
        public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public Vector2 linearVelocity { get { return velocity; } set { velocity = value; } }
        public float angularVelocity, gravityScale = 1, mass = 1, drag, rotation;
        public bool simulated = true, freezeRotation;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        public void MovePosition(Vector2 p) { position = p; }
        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) { if (bodyType == RigidbodyType2D.Dynamic) velocity += f / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1); }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        public Bounds bounds { get { Vector2 h = HalfExtents; return new Bounds(Center, new Vector3(h.x * 2, h.y * 2, 0)); } }
        internal Vector2 Center { get { Vector3 s = transform.lossyScale; return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y); } }
        internal abstract Vector2 HalfExtents { get; }
        internal virtual float Radius => -1;
        public bool OverlapPoint(Vector2 p) => Physics2D.Overlaps(this, p, Vector2.zero, 0);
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

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size / 2;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 centroid { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;
        public static Vector2 gravity = new Vector2(0, -9.81f);
        public static bool queriesHitTriggers = true;
        static HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() { s_Touching.Clear(); gravity = new Vector2(0, -9.81f); queriesHitTriggers = true; }

        static IEnumerable<Collider2D> Colliders(int mask) =>
            Host.Objects.ToList().Where(g => g.activeInHierarchy && (mask & (1 << g.layer)) != 0)
                .SelectMany(g => g.m_Components.OfType<Collider2D>()).Where(c => c.enabled && (queriesHitTriggers || !c.isTrigger));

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
        static bool Sweep(Collider2D c, Vector2 o, Vector2 dir, float maxDist, Vector2 h, float r, out float dist, out Vector2 normal)
        {
            dist = 0; normal = -dir;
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
                normal = (o + dir * dist - cc).normalized;
                return true;
            }
            Vector2 e = (c.Radius >= 0 ? new Vector2(c.Radius, c.Radius) : c.HalfExtents) + (r > 0 ? new Vector2(r, r) : h);
            float tmin = 0, tmax = maxDist; int axis = -1;
            for (int i = 0; i < 2; i++)
            {
                float oi = o[i], di = dir[i], lo = cc[i] - e[i], hi = cc[i] + e[i];
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            dist = tmin;
            if (axis >= 0) { normal = Vector2.zero; Vector2 n = Vector2.zero; n[axis] = -Math.Sign(dir[axis]); normal = n; }
            return true;
        }

        static RaycastHit2D[] Cast(Vector2 o, Vector2 dir, float distance, int mask, Vector2 h, float r)
        {
            float len = dir.magnitude;
            dir = len > 0 ? dir / len : Vector2.zero;
            if (float.IsInfinity(distance) || distance > 1e6f) distance = 1e6f;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders(mask))
                if (Sweep(c, o, dir, distance, h, r, out float d, out Vector2 n))
                    hits.Add(new RaycastHit2D { collider = c, distance = d, normal = n, centroid = o + dir * d, point = o + dir * d, fraction = distance > 0 ? d / distance : 0 });
            return hits.OrderBy(x => x.distance).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, layerMask, Vector2.zero, 0).FirstOrDefault();
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, layerMask, Vector2.zero, 0);
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) => Cast(start, end - start, (end - start).magnitude, layerMask, Vector2.zero, 0).FirstOrDefault();
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, layerMask, size / 2, 0).FirstOrDefault();
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, layerMask, Vector2.zero, radius).FirstOrDefault();
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, layerMask, Vector2.zero, radius);
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) => Colliders(layerMask).FirstOrDefault(c => Overlaps(c, point, size / 2, 0));
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) => Colliders(layerMask).Where(c => Overlaps(c, point, size / 2, 0)).ToArray();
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
                if (rb == null || !rb.simulated || rb.bodyType == RigidbodyType2D.Static) continue;
                if (rb.bodyType == RigidbodyType2D.Dynamic) rb.velocity += gravity * rb.gravityScale * dt;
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
            foreach (var p in now) if (!s_Touching.Contains(p)) { Notify(p.Item1, p.Item2, "OnTriggerEnter2D"); Notify(p.Item2, p.Item1, "OnTriggerEnter2D"); }
            foreach (var p in s_Touching) if (!now.Contains(p) && p.Item1 && p.Item2) { Notify(p.Item1, p.Item2, "OnTriggerExit2D"); Notify(p.Item2, p.Item1, "OnTriggerExit2D"); }
            s_Touching = now;
        }

        static void Notify(Collider2D self, Collider2D other, string message)
        {
            if (!self || !other) return;
            foreach (MonoBehaviour mb in self.gameObject.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Host.Send(mb, message, other);
        }
    }
}
