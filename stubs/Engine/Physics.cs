// Stand-in for Unity's physics, plain: every collider is a world-space box (BoxCollider size/centre,
// MeshCollider the bounds of its mesh). A Rigidbody falls under gravity, moves by its velocity under its
// constraints and stops against solid colliders (resting on the one below, with plain friction).
// Touching boxes send OnCollision*/OnTrigger* to both objects' scripts; Physics.Raycast hits the boxes.
// Physics2D answers from 2D boxes in the XY plane. A force on a destroyed Rigidbody throws, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    /// <summary>Thrown on a use of a component that has been destroyed.</summary>
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126,
    }

    public class Collider : Component
    {
        bool m_enabled = true;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentField)
                {
                    Rigidbody r = t.go.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);
        internal bool Live => m_enabled && !destroyed && go.activeInHierarchy;

        // The local box turned into a world-space axis-aligned box.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox;
                var b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + Vector3.Scale(local.extents,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    b.Encapsulate(transform.TransformPoint(corner));
                }
                return b;
            }
        }
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) =>
            Physics.HitBox(this, ray, maxDistance, out hitInfo);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        // A missing mesh is the blank placeholder: a unit box.
        internal override Bounds LocalBox => sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// This field and the others below can be read and set after the body is destroyed; in
        /// Unity they are properties that throw MissingReferenceException then.
        /// </summary>
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public bool isKinematic;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public RigidbodyConstraints constraints;
        internal Vector3 pendingForce, pendingVelocity;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z), ForceMode.Force);
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (destroyed) throw new MissingReferenceException("The object of type 'Rigidbody' has been destroyed but you are still trying to access it.");
            switch (mode)
            {
                case ForceMode.Force: pendingForce += force / mass; break;
                case ForceMode.Acceleration: pendingForce += force; break;
                case ForceMode.Impulse: pendingVelocity += force / mass; break;
                default: pendingVelocity += force; break;
            }
        }
        /// <summary>
        /// Only the velocities are cleared: the body never sleeps here and WakeUp does nothing, so
        /// gravity moves it again on the next step, while Unity keeps a sleeping body still until a
        /// force, a velocity change or a contact wakes it.
        /// </summary>
        public void Sleep() => velocity = angularVelocity = Vector3.zero;
        public void WakeUp() { }
        internal bool Frozen(int axis) => (constraints & (RigidbodyConstraints)(2 << axis)) != 0;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider?.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers = true;
        const float ContactOffset = 0.01f, Friction = 0.6f;
        static readonly bool[,] ignoredLayers = new bool[32, 32];
        static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();
        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

        public static void IgnoreLayerCollision(int layer1, int layer2) => IgnoreLayerCollision(layer1, layer2, true);
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore; }
        public static void IgnoreCollision(Collider a, Collider b) => IgnoreCollision(a, b, true);
        public static void IgnoreCollision(Collider a, Collider b, bool ignore)
        {
            if (ignore) { ignoredPairs.Add((a, b)); ignoredPairs.Add((b, a)); }
            else { ignoredPairs.Remove((a, b)); ignoredPairs.Remove((b, a)); }
        }

        static bool Interact(Collider a, Collider b) =>
            !ignoredLayers[a.go.layer & 31, b.go.layer & 31] && !ignoredPairs.Contains((a, b));

        internal static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in World.objects)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Collider col && col.Live) list.Add(col);
            return list;
        }

        // One fixed step: move the bodies, then compare touching pairs with the previous step.
        internal static void Step(float dt)
        {
            List<Collider> colliders = LiveColliders();
            var bodyOf = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var before = new Dictionary<Rigidbody, Vector3>();
            foreach (GameObject go in World.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                go.GetComponent<Rigidbody2D>()?.Step(dt);
                Rigidbody body = go.GetComponent<Rigidbody>();
                if (body == null) continue;
                before[body] = body.velocity + body.pendingVelocity;
                Move(body, dt, colliders, bodyOf);
            }
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];
                Rigidbody ra = bodyOf[a];
                Bounds ba = a.bounds;
                ba.extents += Vector3.one * ContactOffset;
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider b = colliders[j];
                    Rigidbody rb = bodyOf[b];
                    if ((ra == null && rb == null) || ra == rb || !Interact(a, b) || !ba.Intersects(b.bounds)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
                    now[a.instanceId < b.instanceId ? (a, b) : (b, a)] = trigger;
                }
            }
            Dictionary<(Collider, Collider), bool> previous = touching;
            touching = now;
            foreach (var pair in previous)
            {
                if (!pair.Key.Item1.Live || !pair.Key.Item2.Live) continue;   // as in Unity: no Exit for a disabled or destroyed collider
                if (!now.TryGetValue(pair.Key, out bool trig) || trig != pair.Value)
                    Notify(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit", before);
            }
            foreach (var pair in now)
            {
                bool known = previous.TryGetValue(pair.Key, out bool trig) && trig == pair.Value;
                Notify(pair.Key.Item1, pair.Key.Item2, pair.Value, known ? "Stay" : "Enter", before);
            }
        }

        static void Move(Rigidbody body, float dt, List<Collider> colliders, Dictionary<Collider, Rigidbody> bodyOf)
        {
            Transform t = body.transform;
            if (body.isKinematic) { body.pendingForce = body.pendingVelocity = Vector3.zero; return; }
            Vector3 v = body.velocity + body.pendingVelocity + body.pendingForce * dt;
            if (body.useGravity) v += gravity * dt;
            v *= Mathf.Clamp01(1 - body.drag * dt);
            body.pendingForce = body.pendingVelocity = Vector3.zero;
            for (int axis = 0; axis < 3; axis++) if (body.Frozen(axis)) v[axis] = 0;

            List<Collider> own = colliders.Where(c => bodyOf[c] == body && !c.isTrigger).ToList();
            List<Collider> solid = colliders.Where(c => bodyOf[c] != body && !c.isTrigger && own.Any(o => Interact(o, c))).ToList();
            bool grounded = false;
            for (int axis = 0; axis < 3; axis++)
            {
                float d = v[axis] * dt;
                if (d == 0) continue;
                Vector3 step = Vector3.zero;
                step[axis] = d;
                t.position += step;
                foreach (Collider other in solid)
                {
                    Bounds ob = other.bounds;
                    foreach (Collider mine in own)
                    {
                        Bounds mb = mine.bounds;
                        if (!Overlap(mb, ob)) continue;
                        float push = d > 0 ? ob.min[axis] - mb.max[axis] : ob.max[axis] - mb.min[axis];
                        if (Math.Abs(push) > Math.Abs(d) + ContactOffset) continue;    // was already inside: let it out
                        Vector3 back = Vector3.zero;
                        back[axis] = push;
                        t.position += back;
                        if (Vector3.Dot(-gravity, step) < 0) grounded = true;
                        v[axis] = 0;
                    }
                }
            }
            if (grounded)
            {
                // Plain sliding friction against the surface below.
                Vector3 along = v - Vector3.Project(v, gravity);
                float speed = along.magnitude, loss = Friction * gravity.magnitude * dt;
                v -= speed <= loss ? along : along / speed * loss;
            }
            body.velocity = v;
            // Rotation is skipped only when all three rotation axes are frozen: FreezeRotationX
            // alone gives 16 & 112 = 16, not 112, so the body still turns about X, which Unity
            // does not allow. Angular speed is also never capped, while Unity limits it to
            // Rigidbody.maxAngularVelocity.
            if (body.angularVelocity.sqrMagnitude > 0 && (body.constraints & RigidbodyConstraints.FreezeRotation) != RigidbodyConstraints.FreezeRotation)
            {
                Vector3 w = body.angularVelocity;
                t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;
                body.angularVelocity = w * Mathf.Clamp01(1 - body.angularDrag * dt);
            }
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            const float e = 1e-4f;
            return a.min.x < b.max.x - e && a.max.x > b.min.x + e && a.min.y < b.max.y - e && a.max.y > b.min.y + e
                && a.min.z < b.max.z - e && a.max.z > b.min.z + e;
        }

        static void Notify(Collider a, Collider b, bool trigger, string when, Dictionary<Rigidbody, Vector3> before)
        {
            if (trigger)
            {
                Send(a, "OnTrigger" + when, b);
                Send(b, "OnTrigger" + when, a);
                return;
            }
            Bounds ba = a.bounds, bb = b.bounds;
            var overlap = new Bounds();
            overlap.SetMinMax(Vector3.Max(ba.min, bb.min), Vector3.Min(ba.max, bb.max));
            Vector3 point = overlap.center;
            Vector3 va = Velocity(a, before), vb = Velocity(b, before);
            Vector3 normal = (ba.center - bb.center).normalized;
            Send(a, "OnCollision" + when, new Collision
            {
                collider = b, relativeVelocity = vb - va,
                contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = a, otherCollider = b } },
            });
            Send(b, "OnCollision" + when, new Collision
            {
                collider = a, relativeVelocity = va - vb,
                contacts = new[] { new ContactPoint { point = point, normal = -normal, thisCollider = b, otherCollider = a } },
            });
        }

        static Vector3 Velocity(Collider c, Dictionary<Rigidbody, Vector3> before)
        {
            Rigidbody r = c.attachedRigidbody;
            return r == null ? Vector3.zero : before.TryGetValue(r, out Vector3 v) ? v : r.velocity;
        }

        // To the collider's object, and to its rigidbody's object when that is another one.
        static void Send(Collider c, string message, object arg)
        {
            if (c.destroyed) return;
            c.go.Deliver(message, arg, true);
            Rigidbody r = c.attachedRigidbody;
            if (r != null && r.go != c.go) r.go.Deliver(message, arg, true);
        }

        // ---- queries ----
        internal static bool HitBox(Collider c, Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Bounds b = c.bounds;
            if (!b.IntersectRay(ray, out float d) || d > maxDistance) return false;
            Vector3 p = ray.GetPoint(d), n = Vector3.zero;
            float best = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
                foreach (float side in new[] { -1f, 1f })
                {
                    float face = side < 0 ? b.min[axis] : b.max[axis], gap = Math.Abs(p[axis] - face);
                    if (gap < best) { best = gap; n = Vector3.zero; n[axis] = side; }
                }
            hit = new RaycastHit { point = p, normal = n, distance = d, collider = c };
            return true;
        }

        public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => RaycastAll(ray, maxDistance, DefaultRaycastLayers);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) => RaycastAll(ray, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (Collider c in LiveColliders())
                if ((layerMask & (1 << c.go.layer)) != 0 && (triggers || !c.isTrigger) && HitBox(c, ray, maxDistance, out RaycastHit h))
                    hits.Add(h);
            return hits.ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            RaycastAll(new Ray(origin, direction), maxDistance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask, q);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        internal static void ResetAll()
        {
            Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
            ignoredPairs.Clear();
            touching.Clear();
            gravity = new Vector3(0, -9.81f, 0);
            Physics2D.gravity = new Vector2(0, -9.81f);
        }
    }

    // ---- 2D: boxes in the XY plane ----
    public class Collider2D : Component
    {
        bool m_enabled = true;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public bool isTrigger { get; set; }
        public Vector2 offset;
        internal virtual Vector2 LocalSize => Vector2.one;
        internal bool Live => m_enabled && !destroyed && go.activeInHierarchy;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        public Bounds bounds
        {
            get
            {
                Vector2 h = LocalSize * 0.5f;
                var b = new Bounds(transform.TransformPoint(offset), Vector3.zero);
                foreach (Vector2 corner in new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(-h.x, h.y), new Vector2(h.x, h.y) })
                    b.Encapsulate(transform.TransformPoint(offset + corner));
                return b;
            }
        }
        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 LocalSize => size;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public bool isKinematic;
        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        /// <summary>
        /// Nothing checks for a destroyed body, so a force on a destroyed Rigidbody2D still changes
        /// its velocity; Unity throws MissingReferenceException, as Rigidbody.AddForce does in this
        /// stub.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else velocity += force / mass * Time.fixedDeltaTime;
        }
        // Moved by the fixed step; no 2D contacts.
        internal void Step(float dt)
        {
            if (isKinematic) return;
            velocity += Physics2D.gravity * gravityScale * dt;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Transform transform => collider?.transform;
        public Rigidbody2D rigidbody => collider?.attachedRigidbody;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector2 gravity = new Vector2(0, -9.81f);

        static IEnumerable<Collider2D> Live(int layerMask)
        {
            foreach (GameObject go in World.objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                    foreach (Component c in go.components)
                        if (c is Collider2D col && col.Live) yield return col;
        }

        // A 3D ray against the 2D boxes, each in the plane z = its object's z; nearest first.
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Live(layerMask))
            {
                float z = c.transform.position.z;
                if (Math.Abs(ray.direction.z) < 1e-9f) continue;
                float d = (z - ray.origin.z) / ray.direction.z;
                if (d < 0 || d > distance) continue;
                Vector3 p = ray.GetPoint(d);
                if (c.OverlapPoint(p)) hits.Add(new RaycastHit2D { collider = c, point = p, distance = d, fraction = d / distance, normal = -Vector2.up });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            var ray = new Ray(new Vector3(origin.x, origin.y, 0), new Vector3(direction.x, direction.y, 0));
            foreach (Collider2D c in Live(layerMask))
            {
                Bounds b = c.bounds;
                b.center = new Vector3(b.center.x, b.center.y, 0);
                b.extents = new Vector3(b.extents.x, b.extents.y, 1);
                if (b.IntersectRay(ray, out float d) && d <= distance)
                    hits.Add(new RaycastHit2D { collider = c, point = ray.GetPoint(d), distance = d, fraction = d / distance });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Live(layerMask).FirstOrDefault(c => c.OverlapPoint(point));
    }
}
