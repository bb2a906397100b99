// Stand-in for UnityEngine's physics (Unity can't be had here): colliders are their shapes in world space (boxes as
// the axis-aligned box around their rotated corners; spheres, capsules and CharacterControllers as capsules along the
// transform's up axis; a MeshCollider as a unit box). Raycasts and overlap tests use them with layer masks. Each fixed
// step, Rigidbodies move by their velocity (and gravity), and every overlapping pair where at least one collider is a
// trigger raises OnTriggerEnter/Stay/Exit on both objects' scripts (and on their attached Rigidbody's object);
// a non-trigger pair where one side has a non-kinematic Rigidbody raises OnCollisionEnter.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Impulse = 1 }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        static int serial;
        internal readonly int id = ++serial;
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.parentField) { var rb = t.gameObject.GetComponent<Rigidbody>(); if (rb != null) return rb; } return null; }
        }
        internal bool Active => !destroyed && enabled && gameObject.activeInHierarchy;

        // World shape: either a box (min/max) or a capsule (segment p0-p1 with radius).
        internal virtual bool IsBox => false;
        internal virtual void Box(out Vector3 min, out Vector3 max) { min = max = default; }
        internal virtual void Capsule(out Vector3 p0, out Vector3 p1, out float radius) { p0 = p1 = default; radius = 0; }

        /// <summary>Distance from a point to the shape's surface (0 or less inside).</summary>
        internal float Distance(Vector3 p)
        {
            if (IsBox) { Box(out var min, out var max); return Geometry.PointBox(p, min, max); }
            Capsule(out var a, out var b, out float r);
            return (p - Geometry.ClosestOnSegment(p, a, b)).magnitude - r;
        }

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            if (IsBox) { Box(out min, out max); return; }
            Capsule(out var a, out var b, out float r);
            var e = new Vector3(r, r, r);
            min = Vector3.Min(a, b) - e; max = Vector3.Max(a, b) + e;
        }

        internal Vector3 Normal(Vector3 p)
        {
            if (IsBox)
            {
                Box(out var min, out var max);
                var c = (min + max) * 0.5f; var h = (max - min) * 0.5f; var d = p - c;
                float fx = h.x > 0 ? Math.Abs(d.x) / h.x : 0, fy = h.y > 0 ? Math.Abs(d.y) / h.y : 0, fz = h.z > 0 ? Math.Abs(d.z) / h.z : 0;
                if (fx >= fy && fx >= fz) return new Vector3(Math.Sign(d.x), 0, 0);
                return fy >= fz ? new Vector3(0, Math.Sign(d.y), 0) : new Vector3(0, 0, Math.Sign(d.z));
            }
            Capsule(out var a, out var b, out _);
            var n = (p - Geometry.ClosestOnSegment(p, a, b)).normalized;
            return n == Vector3.zero ? Vector3.up : n;
        }

        internal void CapsuleShape(Vector3 center, float height, float radius, out Vector3 p0, out Vector3 p1, out float r)
        {
            var s = transform.lossyScale;
            r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
            float half = Math.Max(0, height * Math.Abs(s.y) * 0.5f - r);
            var c = transform.TransformPoint(center);
            var up = transform.up;
            p0 = c - up * half; p1 = c + up * half;
        }

        internal void BoxShape(Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue); max = -min;
            for (int i = 0; i < 8; i++)
            {
                var corner = center + new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                var w = transform.TransformPoint(Vector3.Scale(corner - center, size) + center);
                min = Vector3.Min(min, w); max = Vector3.Max(max, w);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override bool IsBox => true;
        internal override void Box(out Vector3 min, out Vector3 max) => BoxShape(center, size, out min, out max);
    }

    /// <summary>Stands in as a unit box (no meshes here).</summary>
    public class MeshCollider : Collider
    {
        internal override bool IsBox => true;
        internal override void Box(out Vector3 min, out Vector3 max) => BoxShape(Vector3.zero, Vector3.one, out min, out max);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override void Capsule(out Vector3 p0, out Vector3 p1, out float r)
        {
            var s = transform.lossyScale;
            r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            p0 = p1 = transform.TransformPoint(center);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override void Capsule(out Vector3 p0, out Vector3 p1, out float r) => CapsuleShape(center, height, radius, out p0, out p1, out r);
    }

    /// <summary>A capsule that Move() carries; grounded at or below StandInHost.GroundHeight or on a solid box below it.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float skinWidth { get; set; } = 0.08f;
        public bool isGrounded { get; private set; }
        internal override void Capsule(out Vector3 p0, out Vector3 p1, out float r) => CapsuleShape(center, height, radius, out p0, out p1, out r);

        public CollisionFlags Move(Vector3 motion)
        {
            if (!Active) { Debug.LogError("CharacterController.Move called on inactive controller"); return CollisionFlags.None; }
            // The whole motion is applied with no sideways blocking. Walls, spheres and capsules
            // are passed through, and only the vertical lift onto the floor is resolved. Unity's
            // controller slides along every collider it meets, and it has no built-in ground
            // height like StandInHost.GroundHeight.
            var pos = transform.position + motion;
            float foot = center.y * transform.lossyScale.y - height * Math.Abs(transform.lossyScale.y) * 0.5f, bottom = pos.y + foot;
            float ground = Floor(transform.position.y + foot, pos);
            isGrounded = bottom <= ground + 1e-4f;
            if (bottom < ground) pos.y += ground - bottom;
            transform.position = pos;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }

        /// <summary>What it stands on: the ground, or the top of a solid box under its centre that its bottom was on or
        /// above (within a step, as when that box rose under it).</summary>
        float Floor(float bottom, Vector3 pos)
        {
            float ground = StandInHost.GroundHeight;
            foreach (var c in Engine.colliders)
            {
                if (c == this || !c.Active || c.isTrigger || !c.IsBox) continue;
                c.Box(out var min, out var max);
                if (pos.x >= min.x && pos.x <= max.x && pos.z >= min.z && pos.z <= max.z && max.y <= bottom + 0.1f && max.y > ground) ground = max.y;
            }
            return ground;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;
        public void AddForce(Vector3 force, ForceMode mode)
        {
            // mass 1: a force acts over one fixed step, an impulse at once
            velocity += mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime;
        }
    }

    public struct RaycastHit
    {
        internal Collider colliderField;
        public Collider collider => colliderField;
        public Transform transform => colliderField?.transform;
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Collision
    {
        internal Collision(Collider other) { collider = other; }
        public Collider collider { get; }
        public GameObject gameObject => collider?.gameObject;
    }

    public static class Physics
    {
        /// <summary>
        /// Mathf.Infinity as a ray length is cut to FarAway (100000 units) by Cast, whereas Unity's
        /// rays are unbounded.
        /// </summary>
        const int DefaultRaycastLayers = ~(1 << 2);
        const float FarAway = 100000f;
        internal static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly Dictionary<(int, int), (Collider a, Collider b, bool trigger)> contacts = new Dictionary<(int, int), (Collider, Collider, bool)>();

        internal static void Reset() => contacts.Clear();

        static bool Passes(Collider c, int mask, QueryTriggerInteraction q) =>
            c.Active && ((1 << c.gameObject.layer) & mask) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore)
            && c.attachedRigidbody is var rb && (rb == null || rb.detectCollisions);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) =>
            Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = Cast(origin, direction, 0, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) =>
            Linecast(start, end, out hitInfo, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask, QueryTriggerInteraction q)
        {
            var hits = Cast(start, end - start, 0, (end - start).magnitude, layerMask, q);
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = Cast(origin, direction, radius, maxDistance, layerMask, q);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Overlapping(c => c.Distance(position) <= radius, -1, QueryTriggerInteraction.UseGlobal).ToArray();
        public static bool CheckSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction q) =>
            Overlapping(c => c.Distance(position) <= radius, layerMask, q).Any();
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask, QueryTriggerInteraction q) =>
            Overlapping(c => Geometry.SegmentDistance(c, start, end) <= radius, layerMask, q).Any();
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction q)
        {
            // The rotated query box is widened to the axis-aligned box around its eight corners,
            // and box colliders are compared as axis-aligned boxes too. So CheckBox can report
            // overlaps that Unity's oriented test would not.
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            for (int i = 0; i < 8; i++)
            {
                var w = center + orientation * new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x, (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z);
                min = Vector3.Min(min, w); max = Vector3.Max(max, w);
            }
            return Overlapping(c => Geometry.BoxDistance(c, min, max) <= 0, layerMask, q).Any();
        }
        /// <summary>No layer collision matrix here: every layer collides with every other.</summary>
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => false;

        static IEnumerable<Collider> Overlapping(Func<Collider, bool> test, int mask, QueryTriggerInteraction q) =>
            Engine.colliders.ToArray().Where(c => Passes(c, mask, q) && test(c));

        /// <summary>Sweeps a sphere (radius 0: a ray); colliders the sweep starts inside are not hit. Nearest first.</summary>
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            var dir = direction.normalized;
            if (dir == Vector3.zero) return hits;
            float max = Math.Min(maxDistance, FarAway);
            foreach (var c in Engine.colliders.ToArray())
            {
                if (!Passes(c, mask, q)) continue;
                Vector3 bmin = default, bmax = default;
                float t0 = 0, t1 = max;   // a box: once, and passed by when the ray misses it (the slab test)
                if (c.IsBox) c.Box(out bmin, out bmax);
                if (c.IsBox && !(Slab(origin.x, dir.x, bmin.x - radius, bmax.x + radius, ref t0, ref t1)
                    && Slab(origin.y, dir.y, bmin.y - radius, bmax.y + radius, ref t0, ref t1) && Slab(origin.z, dir.z, bmin.z - radius, bmax.z + radius, ref t0, ref t1))) continue;
                float F(float t) => (c.IsBox ? Geometry.PointBox(origin + dir * t, bmin, bmax) : c.Distance(origin + dir * t)) - radius;
                if (F(0) <= 0) continue;
                float lo = 0, hi = max;
                for (int i = 0; i < 100; i++) { float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3; if (F(m1) <= F(m2)) hi = m2; else lo = m1; }
                float tMin = (lo + hi) / 2;
                if (F(tMin) > 1e-4f) continue;   // the search ends on the edge of a flat minimum (touching)
                lo = 0; hi = tMin;
                for (int i = 0; i < 60; i++) { float m = (lo + hi) / 2; if (F(m) <= 0) hi = m; else lo = m; }
                var centre = origin + dir * hi;
                var n = c.Normal(centre);
                hits.Add(new RaycastHit { colliderField = c, distance = hi, normal = n, point = centre - n * radius });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static bool Slab(float o, float d, float lo, float hi, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-9f) return o >= lo && o <= hi;
            float a = (lo - o) / d, b = (hi - o) / d;
            t0 = Math.Max(t0, Math.Min(a, b)); t1 = Math.Min(t1, Math.Max(a, b));
            return t0 <= t1;
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a.IsBox && b.IsBox)
            {
                a.Box(out var amin, out var amax); b.Box(out var bmin, out var bmax);
                return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
            }
            if (b.IsBox) (a, b) = (b, a);
            b.Capsule(out var p0, out var p1, out float r);
            return Geometry.SegmentDistance(a, p0, p1) <= r;
        }

        /// <summary>One fixed step: Rigidbodies move, then contacts are compared with the last step's.</summary>
        internal static void Step(float dt)
        {
            foreach (var rb in Engine.rigidbodies.ToArray())
            {
                if (rb.destroyed || rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                // Bodies only move by their velocity. Overlapping bodies are never pushed apart,
                // and angularVelocity is stored but never turns them. Unity resolves penetration
                // and rotates bodies.
                rb.transform.position += rb.velocity * dt;
            }

            var cols = Engine.colliders.Where(c => c.Active && (c.attachedRigidbody is var rb && (rb == null || rb.detectCollisions))).ToArray();
            var now = new HashSet<(int, int)>();
            var mins = new Vector3[cols.Length]; var maxs = new Vector3[cols.Length];
            for (int i = 0; i < cols.Length; i++) cols[i].Bounds(out mins[i], out maxs[i]);
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject) continue;
                    if (mins[i].x > maxs[j].x || mins[j].x > maxs[i].x || mins[i].y > maxs[j].y || mins[j].y > maxs[i].y
                        || mins[i].z > maxs[j].z || mins[j].z > maxs[i].z) continue;
                    var ra = a.attachedRigidbody; var rbB = b.attachedRigidbody;
                    if (ra != null && ra == rbB) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Trigger pairs pass this check even when neither collider has a Rigidbody.
                    // Unity sends trigger messages only when at least one of the two has a
                    // Rigidbody.
                    if (!trigger && !(ra != null && !ra.isKinematic) && !(rbB != null && !rbB.isKinematic)) continue;
                    if (!Overlap(a, b)) continue;
                    var key = a.id < b.id ? (a.id, b.id) : (b.id, a.id);
                    now.Add(key);
                    bool known = contacts.ContainsKey(key);
                    contacts[key] = (a, b, trigger);
                    // A non-trigger pair raises only OnCollisionEnter, once, while it stays in
                    // contacts. OnCollisionStay and OnCollisionExit are never sent, and the exit
                    // loop below skips non-trigger pairs. Unity raises all three.
                    if (trigger) Dispatch(a, b, known ? "OnTriggerStay" : "OnTriggerEnter", false);
                    else if (!known) Dispatch(a, b, "OnCollisionEnter", true);
                }
            foreach (var old in contacts.Keys.Where(k => !now.Contains(k)).ToList())
            {
                var (a, b, wasTrigger) = contacts[old];
                contacts.Remove(old);
                // As in Unity, a collider that was disabled or destroyed raises no exit.
                if (wasTrigger && a.Active && b.Active) Dispatch(a, b, "OnTriggerExit", false);
            }
        }

        static void Dispatch(Collider a, Collider b, string message, bool collision)
        {
            SendTo(a, message, collision ? new Collision(b) : (object)b);
            SendTo(b, message, collision ? new Collision(a) : (object)a);
        }

        static void SendTo(Collider self, string message, object arg)
        {
            if (self.destroyed) return;
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken) Engine.Send(mb, message, arg);
        }
    }

    internal static class Geometry
    {
        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            var ab = b - a; float len = ab.sqrMagnitude;
            if (len < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }

        internal static float PointBox(Vector3 p, Vector3 min, Vector3 max)
        {
            var d = Vector3.Max(Vector3.Max(min - p, p - max), Vector3.zero);
            return d.magnitude;
        }

        /// <summary>Smallest distance from a segment to a collider's shape (convex, so a ternary search finds it).</summary>
        internal static float SegmentDistance(Collider c, Vector3 a, Vector3 b)
        {
            float lo = 0, hi = 1;
            for (int i = 0; i < 50; i++)
            {
                float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (c.Distance(a + (b - a) * m1) <= c.Distance(a + (b - a) * m2)) hi = m2; else lo = m1;
            }
            return c.Distance(a + (b - a) * ((lo + hi) / 2));
        }

        internal static float BoxDistance(Collider c, Vector3 min, Vector3 max)
        {
            if (c.IsBox)
            {
                c.Box(out var cmin, out var cmax);
                bool overlap = cmin.x <= max.x && min.x <= cmax.x && cmin.y <= max.y && min.y <= cmax.y && cmin.z <= max.z && min.z <= cmax.z;
                return overlap ? 0 : 1;
            }
            c.Capsule(out var p0, out var p1, out float r);
            float lo = 0, hi = 1;
            for (int i = 0; i < 50; i++)
            {
                float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (PointBox(p0 + (p1 - p0) * m1, min, max) <= PointBox(p0 + (p1 - p0) * m2, min, max)) hi = m2; else lo = m1;
            }
            return PointBox(p0 + (p1 - p0) * ((lo + hi) / 2), min, max) - r;
        }
    }
}
