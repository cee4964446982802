// Stand-in for the Unity engine (UnityEngine): colliders, Rigidbody, RaycastHit and a plain Physics step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        /// <summary>
        /// The collider's axis-aligned box in world space.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        /// <summary>
        /// World AABB of a local box (center, size) under a transform: scaled, rotated, then moved.
        /// </summary>
        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 scale = t.lossyScale;
            Quaternion rotation = t.rotation;
            Vector3 half = Vector3.Scale(size, scale) * 0.5f;
            Vector3 ax = rotation * new Vector3(half.x, 0, 0);
            Vector3 ay = rotation * new Vector3(0, half.y, 0);
            Vector3 az = rotation * new Vector3(0, 0, half.z);
            var extents = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(t.position + rotation * Vector3.Scale(center, scale), extents * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        public override Bounds bounds { get { return WorldBox(transform, center, size); } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.position + transform.rotation * Vector3.Scale(center, s), Vector3.one * (2f * r));
            }
        }
    }

    public class Rigidbody : Component
    {
        [NonSerialized] public Vector3 velocity;
        [NonSerialized] Vector3? m_PendingPosition;

        /// <summary>
        /// Takes effect at the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { m_PendingPosition = position; }

        internal void Step(float deltaTime)
        {
            transform.position = (m_PendingPosition ?? transform.position) + velocity * deltaTime;
            m_PendingPosition = null;
        }
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        // Collider pairs that overlapped at the last step, first the one with the rigidbody.
        static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        static List<Collider> ActiveColliders()
        {
            var result = new List<Collider>();
            foreach (GameObject go in EngineHost.LiveObjects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.enabled) result.Add(c);
                }
            }
            return result;
        }

        /// <summary>
        /// Moves every rigidbody, then sends OnTriggerEnter to both objects of each pair that began to overlap.
        /// </summary>
        internal static void Step(float deltaTime)
        {
            foreach (GameObject go in new List<GameObject>(EngineHost.LiveObjects))
            {
                if (!go.activeInHierarchy) continue;
                foreach (Rigidbody body in go.GetComponents<Rigidbody>())
                {
                    body.Step(deltaTime);
                }
            }

            List<Collider> colliders = ActiveColliders();
            var boxes = new Bounds[colliders.Count];
            var bodies = new Rigidbody[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                boxes[i] = colliders[i].bounds;
                bodies[i] = colliders[i].attachedRigidbody;
            }

            var touching = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                if (bodies[i] == null) continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    // A pair of two bodies is looked at once; a body's own colliders never meet.
                    if (bodies[j] == bodies[i] || (bodies[j] != null && j < i)) continue;
                    if (!boxes[i].Intersects(boxes[j])) continue;
                    var pair = (colliders[i], colliders[j]);
                    touching.Add(pair);
                    if (!s_Touching.Contains(pair)) entered.Add(pair);
                }
            }
            s_Touching = touching;

            foreach (var (a, b) in entered)
            {
                if (!a || !b || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                a.gameObject.SendToBehaviours("OnTriggerEnter", b);
                if (!a || !b || !b.gameObject.activeInHierarchy) continue;
                b.gameObject.SendToBehaviours("OnTriggerEnter", a);
            }
        }

        /// <summary>
        /// Every active collider whose box, grown by radius, the segment from the ray's origin over maxDistance
        /// meets; colliders already overlapping at the start have distance 0.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            Vector3 o = ray.origin, d = ray.direction;
            foreach (Collider c in ActiveColliders())
            {
                Bounds b = c.bounds;
                Vector3 lo = b.min - Vector3.one * radius, hi = b.max + Vector3.one * radius;
                float enter = 0f, exit = maxDistance;
                if (Slab(o.x, d.x, lo.x, hi.x, ref enter, ref exit) && Slab(o.y, d.y, lo.y, hi.y, ref enter, ref exit)
                    && Slab(o.z, d.z, lo.z, hi.z, ref enter, ref exit))
                {
                    hits.Add(new RaycastHit { transform = c.transform, collider = c, point = ray.GetPoint(enter), distance = enter });
                }
            }
            return hits.ToArray();
        }

        // Narrows [enter, exit] to where the segment lies between lo and hi on one axis; false when empty.
        static bool Slab(float origin, float dir, float lo, float hi, ref float enter, ref float exit)
        {
            if (Math.Abs(dir) < 1e-12f) return origin >= lo && origin <= hi;
            float t1 = (lo - origin) / dir, t2 = (hi - origin) / dir;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }
    }
}
