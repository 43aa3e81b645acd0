// Stand-in for the Unity engine's physics: rigidbodies under gravity, box colliders along the world
// axes, triggers and solid contacts. Physics.Simulate runs once a frame, after FixedUpdate.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public float mass = 1;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Vector3 centerOfMass;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float dt = Time.deltaTime;
            velocity += mode == ForceMode.Force ? force * dt / mass : mode == ForceMode.Acceleration ? force * dt
                : mode == ForceMode.Impulse ? force / mass : force;
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            Vector3 torque = new Vector3(x, y, z);
            float dt = Time.deltaTime;
            angularVelocity += mode == ForceMode.Force ? torque * dt / mass : mode == ForceMode.Acceleration ? torque * dt
                : mode == ForceMode.Impulse ? torque / mass : torque;
        }

        public void Sleep()
        {
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }
    }

    /// <summary>
    /// A box whose world bounds are its rotated, scaled box, taken along the world axes.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 half = Vector3.Scale(transform.lossyScale, size) / 2;
                Quaternion r = transform.rotation;
                Vector3 ax = r * new Vector3(half.x, 0, 0), ay = r * new Vector3(0, half.y, 0), az = r * new Vector3(0, 0, half.z);
                Vector3 extents = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(transform.TransformPoint(center), extents * 2);
            }
        }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get; internal set; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float Tolerance = 0.01f;
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        class Shape
        {
            public Collider collider;
            public Rigidbody body;
            public Bounds bounds;
        }

        internal static void Simulate()
        {
            float dt = Time.deltaTime;
            foreach (Rigidbody body in Engine.bodies)
            {
                if (body.isKinematic || !body.gameObject.activeInHierarchy)
                {
                    continue;
                }
                body.velocity += gravity * dt;
                body.transform.position += body.velocity * dt;
                float turn = body.angularVelocity.magnitude * dt * Mathf.Rad2Deg;
                if (turn > 0)
                {
                    body.transform.rotation = Quaternion.AngleAxis(turn, body.angularVelocity) * body.transform.rotation;
                }
            }

            List<Shape> shapes = new List<Shape>();
            foreach (Collider collider in Engine.colliders)
            {
                if (collider.isActiveAndEnabled)
                {
                    shapes.Add(new Shape { collider = collider, body = collider.attachedRigidbody, bounds = collider.bounds });
                }
            }

            HashSet<(Collider, Collider)> current = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            foreach (Shape a in shapes)
            {
                if (a.body == null)
                {
                    continue;
                }
                foreach (Shape b in shapes)
                {
                    if (b.body == a.body || (b.body != null && current.Contains((b.collider, a.collider))))
                    {
                        continue;
                    }
                    if (!Near(a.bounds, b.bounds))
                    {
                        continue;
                    }
                    bool solid = !a.collider.isTrigger && !b.collider.isTrigger;
                    if (solid && !a.body.isKinematic && (b.body == null || b.body.isKinematic))
                    {
                        PushOut(a, b, shapes);
                    }
                    if (solid && a.body.isKinematic && (b.body == null || b.body.isKinematic))
                    {
                        continue;
                    }
                    (Collider, Collider) key = (a.collider, b.collider);
                    current.Add(key);
                    if (!contacts.Contains(key) && !contacts.Contains((b.collider, a.collider)))
                    {
                        entered.Add(key);
                    }
                }
            }

            foreach ((Collider, Collider) key in contacts)
            {
                if (!current.Contains(key) && !current.Contains((key.Item2, key.Item1)) && (key.Item1.isTrigger || key.Item2.isTrigger))
                {
                    Notify("OnTriggerExit", key.Item1, key.Item2, true);
                }
            }
            contacts = current;
            foreach ((Collider, Collider) key in entered)
            {
                bool trigger = key.Item1.isTrigger || key.Item2.isTrigger;
                Notify(trigger ? "OnTriggerEnter" : "OnCollisionEnter", key.Item1, key.Item2, trigger);
            }
        }

        /// <summary>
        /// Each side hears of the other, at the collider's object and at its rigidbody's object.
        /// </summary>
        static void Notify(string message, Collider a, Collider b, bool trigger)
        {
            Tell(message, a, b, trigger);
            Tell(message, b, a, trigger);
        }

        static void Tell(string message, Collider self, Collider other, bool trigger)
        {
            List<GameObject> targets = new List<GameObject> { self.gameObject };
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
            {
                targets.Add(body.gameObject);
            }
            Rigidbody otherBody = other.attachedRigidbody;
            object argument = trigger ? (object)other : new Collision { collider = other, gameObject = otherBody != null ? otherBody.gameObject : other.gameObject };
            Engine.Send(targets, message, argument, SendMessageOptions.DontRequireReceiver);
        }

        static bool Near(Bounds a, Bounds b)
        {
            return a.min.x - Tolerance <= b.max.x && b.min.x - Tolerance <= a.max.x
                && a.min.y - Tolerance <= b.max.y && b.min.y - Tolerance <= a.max.y
                && a.min.z - Tolerance <= b.max.z && b.min.z - Tolerance <= a.max.z;
        }

        /// <summary>
        /// Pushes the body out along the axis of least overlap and stops its velocity on that axis.
        /// </summary>
        static void PushOut(Shape a, Shape b, List<Shape> shapes)
        {
            float dx = Mathf.Min(a.bounds.max.x - b.bounds.min.x, b.bounds.max.x - a.bounds.min.x);
            float dy = Mathf.Min(a.bounds.max.y - b.bounds.min.y, b.bounds.max.y - a.bounds.min.y);
            float dz = Mathf.Min(a.bounds.max.z - b.bounds.min.z, b.bounds.max.z - a.bounds.min.z);
            if (dx <= 0 || dy <= 0 || dz <= 0)
            {
                return;
            }
            Vector3 push;
            Vector3 v = a.body.velocity;
            if (dy <= dx && dy <= dz)
            {
                push = new Vector3(0, a.bounds.center.y < b.bounds.center.y ? -dy : dy, 0);
                v.y = 0;
            }
            else if (dx <= dz)
            {
                push = new Vector3(a.bounds.center.x < b.bounds.center.x ? -dx : dx, 0, 0);
                v.x = 0;
            }
            else
            {
                push = new Vector3(0, 0, a.bounds.center.z < b.bounds.center.z ? -dz : dz);
                v.z = 0;
            }
            a.body.velocity = v;
            a.body.transform.position += push;
            foreach (Shape own in shapes)
            {
                if (own.body == a.body)
                {
                    own.bounds = new Bounds(own.bounds.center + push, own.bounds.size);
                }
            }
        }
    }
}
