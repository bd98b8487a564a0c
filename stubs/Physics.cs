// Stand-in for the Unity engine, written to run the game's scripts here: a plain physics of
// spheres on a floor at y = 0, contacts, box casts and layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has ForceMode.Impulse, which this stub lacks; any mode other than Force or
    /// Acceleration is taken as a velocity change.
    /// </summary>
    public enum ForceMode { Force, Acceleration, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        public bool freezeRotation;
        // Kept until the next physics step: accelerations and velocity changes.
        internal Vector3 acceleration, change;

        internal float radius
        {
            get { var s = transform.localScale; return Math.Max(s.x, Math.Max(s.y, s.z)) / 2; }
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: acceleration += force / mass; break;
                case ForceMode.Acceleration: acceleration += force; break;
                default: change += force; break;
            }
        }

        /// <summary>Pushes away from the point, less with distance, up to the radius from the body's surface.</summary>
        public void AddExplosionForce(float force, Vector3 position, float radius)
        {
            var away = transform.position - position;
            float distance = away.magnitude, falloff = 1 - Math.Max(0, distance - this.radius) / radius;
            if (distance > 0 && falloff > 0)
                AddForce(away / distance * force * falloff, ForceMode.Force);
        }

        public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Rigidbody rigidbody;
        public Transform transform;
    }

    public struct RaycastHit
    {
        public Rigidbody rigidbody;
    }

    public static class LayerMask
    {
        static readonly List<string> _layers = new List<string> { "Default" };

        /// <summary>
        /// An unknown name is added as a new layer here, unlike Unity, which returns -1 for a name
        /// no layer has.
        /// </summary>
        public static int NameToLayer(string name)
        {
            if (!_layers.Contains(name))
                _layers.Add(name);
            return _layers.IndexOf(name);
        }

        public static int GetMask(params string[] names) => names.Sum(n => 1 << NameToLayer(n));
    }

    public static class Physics
    {
        const float gravity = 9.81f, friction = 10;
        internal static readonly HashSet<(Rigidbody, Rigidbody)> contacts = new HashSet<(Rigidbody, Rigidbody)>();

        /// <summary>The nearest body on the mask's layers ahead of the origin, within the half extents plus its radius.</summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo,
            Quaternion orientation, float maxDistance, int layerMask)
        {
            // The orientation is ignored here, unlike Unity, which turns the box by it; bodies are
            // found by centre distance and radius, not by colliders.
            hitInfo = new RaycastHit();
            float nearest = maxDistance, reach = Math.Max(halfExtents.x, Math.Max(halfExtents.y, halfExtents.z));
            foreach (var body in Bodies(Engine.Live()).Where(b => (layerMask & 1 << b.gameObject.layer) != 0))
            {
                var offset = body.transform.position - center;
                float along = Vector3.Dot(offset, direction);
                if (along >= 0 && along <= nearest && (offset - direction * along).magnitude <= reach + body.radius)
                {
                    nearest = along;
                    hitInfo.rigidbody = body;
                }
            }
            return hitInfo.rigidbody != null;
        }

        static IEnumerable<Rigidbody> Bodies(IEnumerable<GameObject> objects) =>
            objects.Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null);

        /// <summary>
        /// Moves every body by its forces, gravity and velocity, then tells both bodies of each new
        /// contact and pushes them apart.
        /// </summary>
        internal static void Step(List<GameObject> objects, float dt)
        {
            var bodies = Bodies(objects).ToList();
            foreach (var b in bodies)
            {
                var constant = b.GetComponent<ConstantForce>();
                if (constant != null)
                    b.AddForce(constant.force, ForceMode.Force);
                if (b.useGravity)
                    b.acceleration += Vector3.down * gravity;
                b.velocity += b.acceleration * dt + b.change;
                b.acceleration = b.change = Vector3.zero;
                b.transform.position += b.velocity * dt;
                if (b.transform.position.y < b.radius)
                {
                    b.transform.position.y = b.radius;
                    b.velocity.y = Math.Max(0, b.velocity.y);
                    float speed = new Vector3(b.velocity.x, 0, b.velocity.z).magnitude;
                    float slower = speed > 0 ? Math.Max(0, speed - friction * dt) / speed : 0;
                    b.velocity.x *= slower;
                    b.velocity.z *= slower;
                }
            }
            for (int i = 0; i < bodies.Count; i++)
                for (int j = i + 1; j < bodies.Count; j++)
                    Touch(bodies[i], bodies[j]);
        }

        static void Touch(Rigidbody a, Rigidbody b)
        {
            var d = b.transform.position - a.transform.position;
            float distance = d.magnitude, overlap = a.radius + b.radius - distance;
            bool touched = contacts.Remove((a, b)) | contacts.Remove((b, a));
            if (overlap <= 0)
                return;
            contacts.Add((a, b));
            if (!touched)
            {
                // Disabled behaviours get no OnCollisionEnter here, unlike Unity, which sends
                // collision messages to disabled MonoBehaviours too.
                foreach (var (self, other) in new[] { (a, b), (b, a) })
                    foreach (var behaviour in self.gameObject.components.OfType<MonoBehaviour>().Where(m => m.enabled))
                        Engine.Send(behaviour, "OnCollisionEnter", new Collision { gameObject = other.gameObject, rigidbody = other, transform = other.transform });
            }
            float ia = 1 / a.mass, ib = 1 / b.mass;
            if (ia + ib == 0)
                return;
            var n = distance > 0 ? d / distance : Vector3.up;
            a.transform.position -= n * (overlap * ia / (ia + ib));
            b.transform.position += n * (overlap * ib / (ia + ib));
            float closing = Vector3.Dot(b.velocity - a.velocity, n);
            if (closing < 0)
            {
                a.velocity += n * (closing * ia / (ia + ib));
                b.velocity -= n * (closing * ib / (ia + ib));
            }
        }
    }
}
