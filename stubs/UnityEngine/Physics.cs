// Part of the stand-in for the engine API: colliders as world-axis boxes/spheres, rigidbodies, raycasts, contact events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parentT)
                    foreach (var c in t.go.comps) if (c is Rigidbody r) return r;
                return null;
            }
        }
        internal bool Live => enabled && !destroyed && go.activeInHierarchy;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal virtual bool Raycast(Ray ray, out float distance, out Vector3 normal) { distance = 0; normal = Vector3.zero; return false; }
        internal virtual float SqrDistance(Vector3 p) => (bounds.ClosestPoint(p) - p).sqrMagnitude;
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                // The box is always world-axis aligned and ignores the transform's rotation,
                // unlike Unity, where a box collider rotates with its object; closest-point and
                // overlap tests inherit this.
                return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))));
            }
        }
        internal override bool Raycast(Ray ray, out float distance, out Vector3 normal)
        {
            var b = bounds;
            Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            distance = 0; normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0) return false; // the engine reports no hit for rays starting inside
            float s = -Math.Sign(axis == 0 ? d.x : axis == 1 ? d.y : d.z);
            normal = axis == 0 ? new Vector3(s, 0, 0) : axis == 1 ? new Vector3(0, s, 0) : new Vector3(0, 0, s);
            distance = tmin;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal Vector3 worldCenter => transform.TransformPoint(center);
        internal float worldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        public override Bounds bounds => new Bounds(worldCenter, Vector3.one * (2 * worldRadius));
        internal override float SqrDistance(Vector3 p)
        {
            var d = Math.Max(0, (p - worldCenter).magnitude - worldRadius);
            return d * d;
        }
        internal override bool Raycast(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 c = worldCenter, oc = ray.origin - c;
            float r = worldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            distance = 0; normal = Vector3.zero;
            if (q <= 0 || b > 0 || disc < 0) return false;
            distance = -b - (float)Math.Sqrt(disc);
            normal = (ray.GetPoint(distance) - c).normalized;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float m = mass > 0 ? mass : 1;
            // Velocity changes at once, even for ForceMode.Force, whereas Unity applies added
            // forces during the next physics step, so reading velocity right after the call
            // differs.
            velocity += mode switch
            {
                ForceMode.Force => force * (Time.fixedDeltaTime / m),
                ForceMode.Acceleration => force * Time.fixedDeltaTime,
                ForceMode.Impulse => force / m,
                _ => force,
            };
        }
        // Pushes away from the explosion point (lowered by upwardsModifier), falling off linearly to zero at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
            float upwardsModifier = 0, ForceMode mode = ForceMode.Force)
        {
            var p = transform.position;
            var dist = Vector3.Distance(p, explosionPosition);
            if (explosionRadius > 0 && dist > explosionRadius) return;
            var dir = p - (explosionPosition - Vector3.up * upwardsModifier);
            dir = dir.sqrMagnitude < 1e-10f ? Vector3.up : dir.normalized;
            var falloff = explosionRadius > 0 ? 1 - dist / explosionRadius : 1;
            AddForce(dir * (explosionForce * falloff), mode);
        }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider?.gameObject;
        public Transform transform => gameObject?.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1, IgnoreRaycastLayer = 4;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static readonly bool[] ignored = new bool[32 * 32];
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        internal static void Clear()
        {
            Array.Clear(ignored, 0, ignored.Length);
            touching.Clear();
            gravity = new Vector3(0, -9.81f, 0);
        }

        static IEnumerable<Collider> Colliders(int layerMask)
            => Engine.components.OfType<Collider>().Where(c => c.Live && (layerMask & (1 << c.go.layer)) != 0).ToArray();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            foreach (var h in RaycastAll(ray, maxDistance, layerMask))
                if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
            return found;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray, out _, maxDistance, layerMask);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders(layerMask))
                if (c.Raycast(ray, out var d, out var n) && d <= maxDistance)
                    hits.Add(new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c });
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
            => Colliders(layerMask).Where(c => c.SqrDistance(position) <= radius * radius).ToArray();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
            => ignored[layer1 * 32 + layer2] = ignored[layer2 * 32 + layer1] = ignore;

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa) return b.SqrDistance(sa.worldCenter) <= sa.worldRadius * sa.worldRadius;
            if (b is SphereCollider sb) return a.SqrDistance(sb.worldCenter) <= sb.worldRadius * sb.worldRadius;
            return a.bounds.Intersects(b.bounds);
        }

        // Moves bodies, then sends enter events for collider pairs that started to overlap this frame.
        internal static void Simulate()
        {
            // Bodies only move by velocity and gravity; overlapping colliders pass through each
            // other, with no contact resolution as in Unity.
            float dt = Time.fixedDeltaTime;
            foreach (var rb in Engine.components.OfType<Rigidbody>().ToArray())
                if (!rb.destroyed && !rb.isKinematic && rb.go.activeInHierarchy)
                {
                    if (rb.useGravity) rb.velocity += gravity * dt;
                    rb.transform.position += rb.velocity * dt;
                }
            var cols = Colliders(AllLayers).ToArray();
            var bodies = cols.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<(int, int)>();
            var events = new List<(Collider, Collider, Rigidbody, Rigidbody)>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if ((ra == null && rb == null) || ReferenceEquals(ra, rb)) continue;
                    if (ignored[cols[i].go.layer * 32 + cols[j].go.layer] || !Overlap(cols[i], cols[j])) continue;
                    var key = cols[i].id < cols[j].id ? (cols[i].id, cols[j].id) : (cols[j].id, cols[i].id);
                    now.Add(key);
                    // Only enter events are produced; unlike Unity, no Stay or Exit messages are
                    // ever sent, and a pair must separate before it can fire again.
                    if (!touching.Contains(key)) events.Add((cols[i], cols[j], ra, rb));
                }
            touching = now;
            foreach (var (a, b, ra, rb) in events)
            {
                if (a.destroyed || b.destroyed) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    Deliver(a, ra, "OnTriggerEnter", b);
                    Deliver(b, rb, "OnTriggerEnter", a);
                }
                else
                {
                    var rel = (ra?.velocity ?? Vector3.zero) - (rb?.velocity ?? Vector3.zero);
                    // The Collision carries only collider, rigidbody and relativeVelocity, with no
                    // contact points or impulse as Unity provides.
                    Deliver(a, ra, "OnCollisionEnter", new Collision { collider = b, rigidbody = rb, relativeVelocity = rel });
                    Deliver(b, rb, "OnCollisionEnter", new Collision { collider = a, rigidbody = ra, relativeVelocity = -rel });
                }
            }
        }

        static void Deliver(Collider c, Rigidbody body, string message, object arg)
        {
            if (c.destroyed) return;
            Engine.Send(c.go, message, arg);
            if (body != null && !body.destroyed && !ReferenceEquals(body.go, c.go)) Engine.Send(body.go, message, arg);
        }
    }
}
