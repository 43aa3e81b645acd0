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

    /// <summary>
    /// A kinematic body takes no forces, and becoming kinematic stops it.
    /// </summary>
    public class Rigidbody : Component
    {
        bool kinematic;
        public float mass = 1;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        /// <summary>
        /// Has no effect on motion in this stub, unlike Unity, where it moves the point that forces
        /// and rotation act about.
        /// </summary>
        public Vector3 centerOfMass;

        public bool isKinematic
        {
            get { return kinematic; }
            set
            {
                kinematic = value;
                if (value)
                {
                    Sleep();
                }
            }
        }

        /// <summary>
        /// Changes velocity at once using Time.deltaTime in this stub, whereas Unity applies the
        /// force at the next physics step over the fixed timestep.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (kinematic)
            {
                return;
            }
            float dt = Time.deltaTime;
            velocity += mode == ForceMode.Force ? force * dt / mass : mode == ForceMode.Acceleration ? force * dt
                : mode == ForceMode.Impulse ? force / mass : force;
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        /// <summary>
        /// Divides by mass in this stub, where Unity divides torque by the inertia tensor.
        /// </summary>
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            if (kinematic)
            {
                return;
            }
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

    /// <summary>
    /// A body moves one axis at a time, y first, and a solid box it runs into on that axis stops it
    /// there; what still overlaps after that is pushed out along the axis of least overlap.
    /// </summary>
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float Tolerance = 0.01f;
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        class Shape
        {
            public Collider collider;
            public Rigidbody body;
            public Vector3 min;
            public Vector3 max;

            public bool Solid
            {
                get { return !collider.isTrigger; }
            }

            public bool Static
            {
                get { return body == null || body.isKinematic; }
            }
        }

        static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        static Vector3 Along(int axis, float amount)
        {
            return new Vector3(axis == 0 ? amount : 0, axis == 1 ? amount : 0, axis == 2 ? amount : 0);
        }

        static Vector3 Stop(Vector3 v, int axis)
        {
            return new Vector3(axis == 0 ? 0 : v.x, axis == 1 ? 0 : v.y, axis == 2 ? 0 : v.z);
        }

        static void Move(Rigidbody body, List<Shape> own, Vector3 delta)
        {
            body.transform.position += delta;
            foreach (Shape shape in own)
            {
                shape.min += delta;
                shape.max += delta;
            }
        }

        static float Overlap(Shape a, Shape b, int axis)
        {
            return Mathf.Min(Axis(a.max, axis) - Axis(b.min, axis), Axis(b.max, axis) - Axis(a.min, axis));
        }

        static bool Overlaps(Shape a, Shape b, float margin)
        {
            return Overlap(a, b, 0) > -margin && Overlap(a, b, 1) > -margin && Overlap(a, b, 2) > -margin;
        }

        internal static void Simulate()
        {
            float dt = Time.deltaTime;
            List<Shape> shapes = new List<Shape>();
            foreach (Collider collider in Engine.colliders)
            {
                if (collider.isActiveAndEnabled)
                {
                    Bounds bounds = collider.bounds;
                    shapes.Add(new Shape { collider = collider, body = collider.attachedRigidbody, min = bounds.min, max = bounds.max });
                }
            }

            foreach (Rigidbody body in Engine.bodies)
            {
                if (body.isKinematic || !body.gameObject.activeInHierarchy)
                {
                    continue;
                }
                List<Shape> own = shapes.FindAll(shape => shape.body == body && shape.Solid);
                body.velocity += gravity * dt;
                foreach (int axis in new[] { 1, 0, 2 })
                {
                    float step = Axis(body.velocity, axis) * dt;
                    Move(body, own, Along(axis, step));
                    foreach (Shape a in own)
                    {
                        foreach (Shape b in shapes)
                        {
                            // Only static or kinematic solids block a body, so two moving bodies
                            // pass through each other in this stub, unlike Unity, which resolves
                            // contacts between dynamic bodies.
                            if (b.body == body || !b.Solid || !b.Static || !Overlaps(a, b, 0))
                            {
                                continue;
                            }
                            float depth = step > 0 ? Axis(a.max, axis) - Axis(b.min, axis) : Axis(b.max, axis) - Axis(a.min, axis);
                            if (step != 0 && depth > 0 && depth <= Mathf.Abs(step) + Tolerance)
                            {
                                Move(body, own, Along(axis, step > 0 ? -depth : depth));
                                body.velocity = Stop(body.velocity, axis);
                            }
                        }
                    }
                }
                foreach (Shape a in own)
                {
                    foreach (Shape b in shapes)
                    {
                        if (b.body != body && b.Solid && b.Static && Overlaps(a, b, 0))
                        {
                            PushOut(body, own, a, b);
                        }
                    }
                }
                float turn = body.angularVelocity.magnitude * dt * Mathf.Rad2Deg;
                if (turn > 0)
                {
                    // Contacts never change angular velocity in this stub and there is no angular
                    // drag, so a spin lasts until code changes it; Unity applies angular drag by
                    // default.
                    body.transform.rotation = Quaternion.AngleAxis(turn, body.angularVelocity) * body.transform.rotation;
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
                    bool solid = a.Solid && b.Solid;
                    if (b.body == a.body || current.Contains((b.collider, a.collider)) || (solid && a.Static && b.Static) || !Overlaps(a, b, Tolerance))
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

            // Only pairs with a trigger get an exit message; this stub sends no OnCollisionExit,
            // OnCollisionStay or OnTriggerStay, all of which Unity sends.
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

        /// <summary>
        /// Pushes the body out along the axis of least overlap and stops its velocity on that axis.
        /// </summary>
        static void PushOut(Rigidbody body, List<Shape> own, Shape a, Shape b)
        {
            int axis = 0;
            for (int i = 1; i < 3; i++)
            {
                if (Overlap(a, b, i) < Overlap(a, b, axis))
                {
                    axis = i;
                }
            }
            float depth = Overlap(a, b, axis);
            bool below = Axis(a.min, axis) + Axis(a.max, axis) < Axis(b.min, axis) + Axis(b.max, axis);
            Move(body, own, Along(axis, below ? -depth : depth));
            body.velocity = Stop(body.velocity, axis);
        }
    }
}
