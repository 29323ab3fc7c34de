// A plain stand-in for the Unity engine (not the engine itself): colliders as axis-aligned boxes,
// the character controller's moves, raycasts and trigger messages. It is no physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector3 center { get; set; }

        internal virtual Vector3 halfSize(Vector3 scale) => Vector3.zero;

        internal void bounds(out Vector3 min, out Vector3 max)
        {
            var scale = transform.lossyScale;
            var mid = transform.position + Vector3.Scale(center, scale);
            var half = halfSize(new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)));
            min = mid - half;
            max = mid + half;
        }

        internal bool live => enabled && !destroyed && gameObject.inScene && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 halfSize(Vector3 scale) => Vector3.Scale(size, scale) / 2;
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// A sphere is treated as the cube around it, so its corners collide where Unity's sphere
        /// would not.
        /// </summary>
        internal override Vector3 halfSize(Vector3 scale) => Vector3.one * radius * Math.Max(scale.x, Math.Max(scale.y, scale.z));
    }

    public class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        internal override Vector3 halfSize(Vector3 scale)
        {
            float r = radius * Math.Max(scale.x, scale.z);
            return new Vector3(r, Math.Max(height / 2 * scale.y, r), r);
        }

        /// <summary>Moves axis by axis, stopping at solid colliders that are not ignored.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            // This stub sends no OnControllerColliderHit message and has no step offset or slope
            // limit, unlike Unity's Move. A controller can only stop flat against the face of a
            // box.
            const float eps = 1e-4f;
            var start = transform.position;
            var flags = CollisionFlags.None;
            var solids = Physics.colliders().Where(c => !c.isTrigger && c.gameObject != gameObject && !Physics.ignored(this, c)).ToArray();
            for (int axis = 0; axis < 3; axis++)
            {
                float d = motion[axis];
                if (d == 0) continue;
                bounds(out var min, out var max);
                bool blocked = false;
                foreach (var c in solids)
                {
                    c.bounds(out var cmin, out var cmax);
                    bool across = true;
                    for (int o = 0; o < 3; o++)
                        if (o != axis && !(min[o] < cmax[o] - eps && max[o] > cmin[o] + eps)) across = false;
                    if (!across) continue;
                    if (d > 0 && cmin[axis] >= max[axis] - eps && cmin[axis] - max[axis] < d)
                    {
                        d = Math.Max(0, cmin[axis] - max[axis]);
                        blocked = true;
                    }
                    if (d < 0 && cmax[axis] <= min[axis] + eps && cmax[axis] - min[axis] > d)
                    {
                        d = Math.Min(0, cmax[axis] - min[axis]);
                        blocked = true;
                    }
                }
                var pos = transform.position;
                pos[axis] += d;
                transform.position = pos;
                if (blocked) flags |= axis != 1 ? CollisionFlags.Sides : motion.y > 0 ? CollisionFlags.Above : CollisionFlags.Below;
            }
            velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            collisionFlags = flags;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            return flags;
        }
    }

    public struct RaycastHit
    {
        public float distance;
        public Vector3 point;
        public Collider collider;
        public Transform transform => collider == null ? null : collider.transform;
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static IEnumerable<Collider> colliders() => Scene.active().SelectMany(o => o.components.OfType<Collider>()).Where(c => c.live).ToArray();

        internal static bool ignored(Collider a, Collider b) => ignoredPairs.Contains((a, b)) || ignoredPairs.Contains((b, a));

        internal static void reset()
        {
            ignoredPairs.Clear();
            touching.Clear();
        }

        /// <summary>
        /// There is no third argument, so a pair can never be un-ignored here. Unity's
        /// IgnoreCollision takes an ignore flag that defaults to true.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2) => ignoredPairs.Add((collider1, collider2));

        /// <summary>The nearest live collider along the ray, triggers included; one that holds the origin is left out.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = default;
            var dir = direction.normalized;
            float best = float.MaxValue;
            foreach (var c in colliders())
            {
                c.bounds(out var min, out var max);
                if (Enumerable.Range(0, 3).All(i => origin[i] >= min[i] && origin[i] <= max[i])) continue;
                double near = 0, far = double.MaxValue;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (dir[i] == 0)
                    {
                        if (origin[i] < min[i] || origin[i] > max[i]) far = -1;
                        continue;
                    }
                    double t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < best)
                {
                    best = (float)near;
                    hitInfo = new RaycastHit { distance = best, point = origin + dir * best, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        static bool overlap(Collider a, Collider b)
        {
            a.bounds(out var amin, out var amax);
            b.bounds(out var bmin, out var bmax);
            return Enumerable.Range(0, 3).All(i => amin[i] < bmax[i] && amax[i] > bmin[i]);
        }

        /// <summary>
        /// A trigger overlapping another collider, where one of the two objects has a character
        /// controller, sends OnTriggerEnter, OnTriggerStay and OnTriggerExit to both objects.
        /// </summary>
        internal static void sendTriggers()
        {
            var all = colliders().ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    // Only a CharacterController lets a pair count here, while Unity also raises
                    // trigger messages when either object has a Rigidbody.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject
                        && (a.GetComponent<CharacterController>() != null || b.GetComponent<CharacterController>() != null) && overlap(a, b))
                        now.Add((a, b));
                }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p) && p.Item1.live && p.Item2.live).ToArray())
                tell(a, b, "OnTriggerExit");
            foreach (var (a, b) in now.ToArray())
                tell(a, b, touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter");
            touching = now;
        }

        static void tell(Collider a, Collider b, string message)
        {
            a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }
    }
}
