// Stand-in for the engine's physics: Rigidbody, BoxCollider, Physics.Raycast / CheckSphere and one
// plain step a frame (move bodies, push them out of solid boxes, send collision and trigger
// messages). Axis-aligned boxes only; no rotation of colliders, no friction. Own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Impulse, Acceleration }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public float mass = 1f;
        internal HashSet<Collider> touching = new HashSet<Collider>();

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void AddForce(Vector3 force, ForceMode mode) =>
            velocity += mode == ForceMode.Impulse ? force / mass : force * Time.deltaTime;

        public void MovePosition(Vector3 target) => transform.position = target;
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 min => center - size / 2f;
        public Vector3 max => center + size / 2f;
    }

    // an axis-aligned box at its object's position, sized by localScale
    public class Collider : Component
    {
        public bool isTrigger;
        public Bounds bounds => new Bounds(transform.position, transform.localScale);
    }

    /// <summary>
    /// Has no size or center here: the box is the object's localScale placed at its position,
    /// whereas Unity's BoxCollider box is its size times the world scale, offset by its center.
    /// </summary>
    public class BoxCollider : Collider { }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    public class Collision
    {
        public ContactPoint[] contacts;
    }

    public struct RaycastHit
    {
        public float distance;
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        const float skin = 0.01f;

        static IEnumerable<Collider> InMask(int layerMask) =>
            Engine.Active<Collider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0);

        // the first collider in the mask that the ray meets within maxDistance, leaving out any that hold the origin
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            Vector3 d = direction.normalized;
            if (d == Vector3.zero)
            {
                return false;
            }
            foreach (Collider collider in InMask(layerMask))
            {
                Bounds b = collider.bounds;
                float near = 0f, far = maxDistance;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(d[i]) < 1e-8f)
                    {
                        if (origin[i] < b.min[i] || origin[i] > b.max[i])
                        {
                            near = float.MaxValue;
                        }
                        continue;
                    }
                    float t1 = (b.min[i] - origin[i]) / d[i], t2 = (b.max[i] - origin[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                bool holdsOrigin = Gap(origin, b) == 0f;
                if (!holdsOrigin && near <= far && near < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { distance = near, collider = collider };
                }
            }
            return hitInfo.collider != null;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
            InMask(layerMask).Any(c => Gap(position, c.bounds) <= radius);

        // distance from a point to a box, 0 inside it
        static float Gap(Vector3 p, Bounds b)
        {
            float sum = 0f;
            for (int i = 0; i < 3; i++)
            {
                float d = Math.Max(Math.Max(b.min[i] - p[i], 0f), p[i] - b.max[i]);
                sum += d * d;
            }
            return (float)Math.Sqrt(sum);
        }

        // how far two boxes overlap on each axis; below 0 is a gap
        static Vector3 Overlap(Bounds a, Bounds b) => new Vector3(
            Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x),
            Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y),
            Math.Min(a.max.z, b.max.z) - Math.Max(a.min.z, b.min.z));

        // the axis of least overlap, pointing from the surface toward the body
        static Vector3 Normal(Bounds body, Bounds surface, out float depth)
        {
            Vector3 o = Overlap(body, surface);
            int axis = o.x <= o.y && o.x <= o.z ? 0 : o.y <= o.z ? 1 : 2;
            depth = o[axis];
            float sign = body.center[axis] >= surface.center[axis] ? 1f : -1f;
            return new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
        }

        static bool Within(Vector3 o, float margin) => o.x > margin && o.y > margin && o.z > margin;

        static bool Inside(Transform t, Transform root) => t != null && (t == root || Inside(t.parent, root));

        // one step: every body moves by its velocity, then meets the boxes it reaches
        internal static void Step()
        {
            List<Collider> colliders = Engine.Active<Collider>();
            foreach (Rigidbody body in Engine.Active<Rigidbody>())
            {
                if (body.useGravity)
                {
                    body.velocity += gravity * Time.deltaTime;
                }
                body.position += body.velocity * Time.deltaTime;
                Collider own = body.GetComponent<Collider>();
                if (own == null)
                {
                    continue;
                }
                List<Collider> others = colliders.Where(c => !Inside(c.transform, body.transform)).ToList();
                List<Collider> solids = others.Where(c => !c.isTrigger).ToList();

                // pushed out of the deepest overlap first, so a seam between two boxes never catches it
                for (int pass = 0; pass < 4; pass++)
                {
                    Collider deepest = solids.Where(c => Within(Overlap(own.bounds, c.bounds), 0f))
                        .OrderByDescending(c => { Vector3 o = Overlap(own.bounds, c.bounds); return o.x * o.y * o.z; })
                        .FirstOrDefault();
                    if (deepest == null)
                    {
                        break;
                    }
                    Vector3 normal = Normal(own.bounds, deepest.bounds, out float depth);
                    body.position += normal * depth;
                    float into = Vector3.Dot(body.velocity, normal);
                    if (into < 0f)
                    {
                        body.velocity -= normal * into;
                    }
                }

                // both objects hear of a pair that starts or stops touching
                void Tell(string message, Collider other)
                {
                    var collision = new Collision { contacts = new[] { new ContactPoint { normal = Normal(own.bounds, other.bounds, out _) } } };
                    Engine.SendAll(body.gameObject, message, collision);
                    Engine.SendAll(other.gameObject, message, collision);
                }
                // Only OnCollisionEnter and OnCollisionExit are sent; Unity also sends
                // OnCollisionStay on each step while the pair keeps touching.
                var touching = new HashSet<Collider>(solids.Where(c => Within(Overlap(own.bounds, c.bounds), -skin)));
                foreach (Collider other in touching.Where(c => !body.touching.Contains(c)))
                {
                    Tell("OnCollisionEnter", other);
                }
                foreach (Collider other in body.touching.Where(c => !touching.Contains(c)))
                {
                    Tell("OnCollisionExit", other);
                }
                body.touching = touching;

                // Only OnTriggerStay is sent; Unity also sends OnTriggerEnter when the overlap
                // begins and OnTriggerExit when it ends.
                foreach (Collider trigger in others.Where(c => c.isTrigger && Within(Overlap(own.bounds, c.bounds), 0f)))
                {
                    Engine.SendAll(trigger.gameObject, "OnTriggerStay", own);
                    Engine.SendAll(body.gameObject, "OnTriggerStay", trigger);
                }
            }
        }
    }
}
