// Stand-in for the Unity engine (no engine on this machine): plain physics of axis-aligned boxes, no rotation; gravity for bodies that use it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Impulse = 1, Acceleration = 5 }

    public class Rigidbody : Component
    {
        [SerializeField] private bool kinematic;
        [SerializeField] private bool gravity = true;

        public bool isKinematic { get { return kinematic; } set { kinematic = value; } }
        public bool useGravity { get { return gravity; } set { gravity = value; } }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void ResetInertiaTensor() { inertiaTensorRotation = Quaternion.identity; }
        /// <summary>
        /// Velocity changes at once here, while Unity applies an added force only during the next
        /// physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { velocity += Change(force, mode); }
        public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
        /// <summary>
        /// Angular velocity is stored, but no step ever turns the body, whereas Unity rotates a
        /// body by its angular velocity on each physics step.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity += Change(torque, mode); }
        /// <summary>
        /// The transform jumps at once here; Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { this.position = position; }
        public void MoveRotation(Quaternion rotation) { this.rotation = rotation; }

        // Mass 1: an impulse is the change of velocity itself.
        static Vector3 Change(Vector3 force, ForceMode mode)
        {
            return mode == ForceMode.Acceleration ? force * Time.FixedStep : force;
        }
    }

    public class Collider : Component
    {
        [SerializeField] private bool trigger;

        public bool isTrigger { get { return trigger; } set { trigger = value; } }
    }

    // A box of `size` centred on its transform.
    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 boxSize = Vector3.one;

        public Vector3 size { get { return boxSize; } set { boxSize = value; } }
    }

    public struct ContactPoint
    {
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        internal Collision(GameObject other, Vector3 normal)
        {
            gameObject = other;
            contacts = new[] { new ContactPoint { normal = normal } };
        }

        public GameObject gameObject { get; private set; }
        public ContactPoint[] contacts { get; private set; }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layers come from this fixed table, not from the project's layer settings, so any other
        /// name gives -1, as an unknown name does in Unity.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "UI": return 5;
                case "Ground": return 8;
                case "IgnoreCollision": return 9;
                default: return -1;
            }
        }
    }

    // One fixed step: moves, push-outs, then Enter/Exit messages for contacts that began or ended.
    static class PhysicsStep
    {
        const float Touch = 1e-4f;
        static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);

        class Contact
        {
            public BoxCollider a, b;
            public Vector3 normal;
            public bool trigger;
        }

        static Dictionary<long, Contact> last = new Dictionary<long, Contact>();

        internal static void Reset() { last = new Dictionary<long, Contact>(); }

        internal static void Step(float dt, List<Rigidbody> bodies, List<Collider> colliders)
        {
            foreach (Rigidbody body in bodies.ToArray())
                if (Dynamic(body))
                {
                    if (body.useGravity)
                        body.velocity += Gravity * dt;
                    body.position += body.velocity * dt;
                }
            var boxes = new List<BoxCollider>();
            // Only box colliders take part, and boxes on layer 9 are left out of every contact,
            // whereas Unity handles other shapes and decides each pair by the layer collision
            // matrix.
            foreach (Collider c in colliders)
                if (c is BoxCollider box && !c.destroyed && c.gameObject.registered
                    && c.gameObject.layer != 9 && c.gameObject.activeInHierarchy)
                    boxes.Add(box);
            var now = new Dictionary<long, Contact>();
            for (int i = 0; i < boxes.Count; i++)
            {
                Rigidbody ra = DynamicBody(boxes[i]);
                if (ra is null)
                    continue;
                for (int j = 0; j < boxes.Count; j++)
                {
                    if (j == i || boxes[j].gameObject == boxes[i].gameObject)
                        continue;
                    Rigidbody rb = DynamicBody(boxes[j]);
                    if (rb is null || j > i)
                        Overlap(boxes[i], boxes[j], ra, rb, now);
                }
            }
            var exits = new List<Contact>();
            foreach (KeyValuePair<long, Contact> pair in last)
                if (!now.ContainsKey(pair.Key))
                    exits.Add(pair.Value);
            var enters = new List<Contact>();
            foreach (KeyValuePair<long, Contact> pair in now)
                if (!last.ContainsKey(pair.Key))
                    enters.Add(pair.Value);
            last = now;
            // Only Enter and Exit messages are sent, while Unity also sends OnTriggerStay and
            // OnCollisionStay on each step a contact lasts.
            foreach (Contact c in exits)
                Tell(c, "OnTriggerExit", "OnCollisionExit");
            foreach (Contact c in enters)
                Tell(c, "OnTriggerEnter", "OnCollisionEnter");
        }

        static bool Dynamic(Rigidbody body)
        {
            return !body.isKinematic && !body.destroyed && body.gameObject.registered && body.gameObject.activeInHierarchy;
        }

        static Rigidbody DynamicBody(Collider c)
        {
            Rigidbody body = c.GetComponent<Rigidbody>();
            return body is object && Dynamic(body) ? body : null;
        }

        static void Overlap(BoxCollider a, BoxCollider b, Rigidbody ra, Rigidbody rb, Dictionary<long, Contact> now)
        {
            Vector3 pa = a.transform.position, pb = b.transform.position, half = (a.size + b.size) * 0.5f;
            Vector3 d = pa - pb;
            float ox = half.x - Mathf.Abs(d.x), oy = half.y - Mathf.Abs(d.y), oz = half.z - Mathf.Abs(d.z);
            if (ox <= -Touch || oy <= -Touch || oz <= -Touch)
                return;
            Vector3 normal;
            float depth;
            if (ox <= oy && ox <= oz)
            {
                normal = new Vector3(d.x >= 0f ? 1f : -1f, 0f, 0f);
                depth = ox;
            }
            else if (oy <= oz)
            {
                normal = new Vector3(0f, d.y >= 0f ? 1f : -1f, 0f);
                depth = oy;
            }
            else
            {
                normal = new Vector3(0f, 0f, d.z >= 0f ? 1f : -1f);
                depth = oz;
            }
            bool trigger = a.isTrigger || b.isTrigger;
            long key = a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
            now[key] = new Contact { a = a, b = b, normal = normal, trigger = trigger };
            if (trigger || depth <= 0f)
                return;
            float share = rb is null ? 1f : 0.5f;
            PushOut(ra, normal, depth * share);
            if (rb is object)
                PushOut(rb, Vector3.zero - normal, depth * share);
        }

        // Moves the body out along the normal and stops its velocity into the other box.
        static void PushOut(Rigidbody body, Vector3 normal, float depth)
        {
            body.position += normal * depth;
            float into = Vector3.Dot(body.velocity, normal);
            if (into < 0f)
                body.velocity -= normal * into;
        }

        static void Tell(Contact c, string triggerMessage, string collisionMessage)
        {
            if (c.trigger)
            {
                PlayerLoop.SendAll(c.a.gameObject, triggerMessage, c.b);
                PlayerLoop.SendAll(c.b.gameObject, triggerMessage, c.a);
            }
            else
            {
                PlayerLoop.SendAll(c.a.gameObject, collisionMessage, new Collision(c.b.gameObject, c.normal));
                PlayerLoop.SendAll(c.b.gameObject, collisionMessage, new Collision(c.a.gameObject, Vector3.zero - c.normal));
            }
        }
    }
}
