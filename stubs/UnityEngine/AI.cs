// Part of the stand-in for the engine API: navigation on the top of the "Ground" colliders, agents walking straight.
using System;
using System.Linq;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        static Bounds[] Surfaces() => Engine.components.OfType<Collider>()
            .Where(c => c.Live && c.go.CompareTag("Ground")).Select(c => c.bounds).ToArray();

        // Nearest point on the top faces of the ground colliders.
        internal static bool Nearest(Vector3 p, out Vector3 point)
        {
            point = p;
            float best = float.PositiveInfinity;
            foreach (var b in Surfaces())
            {
                var q = new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), b.max.y, Mathf.Clamp(p.z, b.min.z, b.max.z));
                var d = (q - p).sqrMagnitude;
                if (d < best) { best = d; point = q; }
            }
            return best < float.PositiveInfinity;
        }

        // Height of the ground top under (x, z), if any.
        internal static bool HeightAt(Vector3 p, out float y)
        {
            y = float.NegativeInfinity;
            foreach (var b in Surfaces())
                if (p.x >= b.min.x && p.x <= b.max.x && p.z >= b.min.z && p.z <= b.max.z && b.max.y > y) y = b.max.y;
            return y > float.NegativeInfinity;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity), distance = float.PositiveInfinity };
            if (!Nearest(sourcePosition, out var q)) return false;
            var d = Vector3.Distance(q, sourcePosition);
            if (d > maxDistance) return false;
            hit = new NavMeshHit { position = q, normal = Vector3.up, distance = d, mask = 1, hit = true };
            return true;
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        // The engine's default agent radius; no prefab sets another.
        const float Radius = 0.5f;
        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public float baseOffset { get; set; }
        public bool isStopped { get; set; }
        public bool updateRotation { get; set; } = true;
        [NonSerialized] bool hasDest;
        [NonSerialized] Vector3 dest;

        public Vector3 destination { get => hasDest ? dest : transform.position; set => SetDestination(value); }
        public Vector3 velocity { get; private set; }
        // Distance left to the destination; 0 when there is none or the agent has arrived.
        public float remainingDistance => hasDest ? Flat(dest - transform.position).magnitude : 0f;

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            dest = NavMesh.Nearest(target, out var q) ? q : target;
            hasDest = true;
            if (Flat(dest - transform.position).magnitude <= stoppingDistance + 1e-4f) Arrive();
            return true;
        }

        void Arrive() { hasDest = false; velocity = Vector3.zero; }
        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        // Called once per frame by the engine after the coroutines.
        internal void Move()
        {
            if (destroyed || !isActiveAndEnabled) return;
            var p = transform.position;
            if (hasDest && !isStopped)
            {
                var to = Flat(dest - p);
                float left = to.magnitude, step = Math.Min(speed * Time.deltaTime, Math.Max(0, left - stoppingDistance));
                var dir = left > 1e-6f ? to / left : Vector3.zero;
                p += dir * step;
                velocity = dir * speed;
                if (updateRotation && dir != Vector3.zero) transform.rotation = Quaternion.LookRotation(dir);
                if (left - step <= stoppingDistance + 1e-4f) Arrive();
            }
            if (NavMesh.HeightAt(p, out var y)) p.y = y + baseOffset;
            transform.position = p;
        }

        // Called once per frame by the engine after the agents moved: agents are kept apart. An agent
        // without a path that overlaps another is shoved out of it, all the way by one that walks,
        // half way by an idle one. A synced copy that another client drives goes back to its owner's
        // pose in LateUpdate, so only the driving client's shove lasts.
        internal static void Separate(NavMeshAgent[] agents)
        {
            foreach (var a in agents)
            {
                if (a.destroyed || !a.isActiveAndEnabled || a.hasDest) continue;
                foreach (var b in agents)
                {
                    if (ReferenceEquals(a.gameObject, b.gameObject) || b.destroyed || !b.isActiveAndEnabled) continue;
                    var p = a.transform.position;
                    var apart = Flat(p - b.transform.position);
                    float distance = apart.magnitude, overlap = 2 * Radius - distance;
                    if (overlap <= 0) continue;
                    var away = distance > 1e-4f ? apart / distance : Flat(b.transform.forward).normalized;
                    p += away * (b.hasDest ? overlap : overlap / 2);
                    if (NavMesh.Nearest(p, out var q)) p = new Vector3(q.x, p.y, q.z);
                    a.transform.position = p;
                }
            }
        }
    }
}
