// Stand-in for Unity's physics: box, sphere and capsule colliders as world bounds, rigidbodies that
// move by their velocity with gravity and a plain rest on solid colliders, trigger enter/exit
// messages, and ray, sphere and overlap queries against the bounds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public RigidbodyInterpolation interpolation;

        /// <summary>
        /// Velocity changes at once here, whereas Unity holds added forces until the next physics
        /// step; an impulse of (0, 5, 0) on a body of mass 2 adds 2.5 to velocity.y straight away.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += mode == ForceMode.Impulse ? force / mass : force * Time.fixedDeltaTime / mass;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public abstract Bounds bounds { get; }

        // The world box around a local box, turned and scaled with the transform.
        protected Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Vector3 s = transform.lossyScale, e = Vector3.Scale(size * 0.5f, new Vector3(MathF.Abs(s.x), MathF.Abs(s.y), MathF.Abs(s.z)));
            Quaternion r = transform.rotation;
            Vector3 extents = Abs(r * new Vector3(e.x, 0, 0)) + Abs(r * new Vector3(0, e.y, 0)) + Abs(r * new Vector3(0, 0, e.z));
            return new Bounds(transform.TransformPoint(center), extents * 2f);
        }

        private static Vector3 Abs(Vector3 v) => new(MathF.Abs(v.x), MathF.Abs(v.y), MathF.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => WorldBox(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * MathF.Max(MathF.Abs(s.x), MathF.Max(MathF.Abs(s.y), MathF.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public override Bounds bounds => WorldBox(center, new Vector3(2f * radius, MathF.Max(height, 2f * radius), 2f * radius));
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new() { value = value };
        public static int NameToLayer(string layerName) => Array.IndexOf(Engine.Layers, layerName);
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, layer) => mask | 1 << layer);
    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2), AllLayers = ~0;
        /// <summary>
        /// Gravity is fixed at this value in this stub, while Unity's Physics.gravity can be read
        /// and set from code or the project settings.
        /// </summary>
        private static readonly Vector3 gravity = new(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;
        private static readonly HashSet<(int, int)> ignored = new(), ignoredLayers = new();
        private static Dictionary<(int, int), (Collider a, Collider b)> touching = new();

        internal static void Reset()
        {
            ignored.Clear();
            ignoredLayers.Clear();
            touching.Clear();
            queriesHitTriggers = true;
        }

        private static (int, int) Key(Collider a, Collider b) => a.id < b.id ? (a.id, b.id) : (b.id, a.id);

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) ignored.Add(Key(collider1, collider2));
            else ignored.Remove(Key(collider1, collider2));
        }

        // The layer collision matrix of the project's physics settings.
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignoredLayers.Add(key);
            else ignoredLayers.Remove(key);
        }

        private static bool Ignored(Collider a, Collider b) =>
            ignored.Contains(Key(a, b)) || ignoredLayers.Contains((Math.Min(a.gameObject.layer, b.gameObject.layer), Math.Max(a.gameObject.layer, b.gameObject.layer)));

        private static List<Collider> LiveColliders() => Engine.components.OfType<Collider>().Where(Engine.Live).ToList();

        private static IEnumerable<Collider> Queried(int layerMask) =>
            LiveColliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && (queriesHitTriggers || !c.isTrigger));

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            SphereCast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);

        // A sphere swept against each box grown by its radius; a collider the sphere starts in is never hit.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            // Hits are tested against each collider's world axis-aligned bounds, not its real
            // shape as in Unity, so a ray through the empty corner of a sphere collider's box
            // still hits, and the normal is always a box face along one world axis.
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in Queried(layerMask))
            {
                Bounds b = c.bounds;
                if (Distance(b, origin) <= radius) continue;
                Vector3 min = b.min - Vector3.one * radius, max = b.max + Vector3.one * radius;
                float enter = 0f, exit = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    float o = Get(origin, i), d = Get(dir, i), lo = Get(min, i), hi = Get(max, i);
                    if (MathF.Abs(d) < 1e-8f)
                    {
                        if (o < lo || o > hi) { exit = -1f; break; }
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > enter) (enter, axis) = (t1, i);
                    exit = MathF.Min(exit, t2);
                }
                if (axis < 0 || enter > exit || enter > best) continue;
                best = enter;
                Vector3 normal = Vector3.zero;
                Set(ref normal, axis, -MathF.Sign(Get(dir, axis)));
                hitInfo = new RaycastHit { distance = enter, normal = normal, point = origin + dir * enter - normal * radius, collider = c };
            }
            return hitInfo.collider != null;
        }

        /// <summary>
        /// Overlap is measured to the bounds box as well, so a point near the corner of a rotated
        /// box's bounds counts as inside, where Unity tests the real collider shape.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) =>
            Queried(layerMask).Where(c => Distance(c.bounds, position) <= radius).ToArray();

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers)
        {
            Collider[] found = OverlapSphere(position, radius, layerMask);
            int count = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, count);
            return count;
        }

        private static float Distance(Bounds b, Vector3 p)
        {
            Vector3 min = b.min, max = b.max;
            var nearest = new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));
            return (p - nearest).magnitude;
        }

        private static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
        private static void Set(ref Vector3 v, int i, float value)
        {
            if (i == 0) v.x = value; else if (i == 1) v.y = value; else v.z = value;
        }

        // One fixed step: bodies move, come to rest on what they land on, then trigger messages go out.
        internal static void Simulate(float dt)
        {
            List<Collider> colliders = LiveColliders();
            foreach (Rigidbody body in Engine.components.OfType<Rigidbody>().Where(Engine.Live).ToArray())
            {
                if (body.useGravity) body.velocity += gravity * dt;
                if (body.drag > 0f) body.velocity *= Mathf.Clamp01(1f - body.drag * dt);
                Collider[] solid = colliders.Where(c => !c.isTrigger && c.attachedRigidbody == body).ToArray();
                float bottom = solid.Length > 0 ? solid.Min(c => c.bounds.min.y) : 0f;
                body.transform.position += body.velocity * dt;
                foreach (Collider own in solid)
                    foreach (Collider other in colliders.Where(o => !o.isTrigger && o.attachedRigidbody != body && !Ignored(own, o)))
                    {
                        Bounds mine = own.bounds, theirs = other.bounds;
                        // Only landing from above is resolved: a body whose bottom started more
                        // than 0.1 below the other's top passes through it, and sideways overlaps
                        // stay in place, where Unity pushes bodies apart on any face and weighs
                        // their masses.
                        if (!mine.Intersects(theirs) || bottom < theirs.max.y - 0.1f) continue;
                        body.transform.position += Vector3.up * (theirs.max.y - mine.min.y);
                        if (body.velocity.y < 0f) body.velocity.y = 0f;
                    }
            }

            var now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb || Ignored(a, b) || !a.bounds.Intersects(b.bounds)) continue;
                    now[Key(a, b)] = (a, b);
                }
            Dictionary<(int, int), (Collider a, Collider b)> before = touching;
            touching = now;
            // Only enter and exit messages go out; Unity also sends OnTriggerStay each step and
            // OnCollision messages for solid contacts, which this stub never sends.
            foreach (var pair in now.Where(p => !before.ContainsKey(p.Key))) Notify("OnTriggerEnter", pair.Value.Item1, pair.Value.Item2);
            foreach (var pair in before.Where(p => !now.ContainsKey(p.Key) && Alive(p.Value.a) && Alive(p.Value.b))) Notify("OnTriggerExit", pair.Value.a, pair.Value.b);
        }

        private static bool Alive(Collider c) => Engine.Live(c);

        private static void Notify(string message, Collider a, Collider b)
        {
            Send(message, a, b);
            Send(message, b, a);
        }

        // To the collider's object and to its rigidbody's object, as Unity does.
        private static void Send(string message, Collider self, Collider other)
        {
            if (!Alive(self)) return;
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (GameObject target in targets)
                foreach (Component c in target.components.Where(c => c.awoken).ToArray()) Engine.Send(c, message, other);
        }
    }
}
