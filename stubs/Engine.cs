// Stand-in for the Unity engine, written to run the game's scripts here: objects, components,
// scenes and the frame loop that the host calls once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>A live copy of a GameObject, its children and their components' fields.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Given a component, this stub returns the copied GameObject, whereas Unity returns
            // the matching component of the copy.
            var source = original as GameObject ?? ((Component)original).gameObject;
            var copy = source.Copy(null, position - source.transform.position);
            copy.name = source.name + "(Clone)";
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>The object goes at the end of the frame; it compares equal to null from now on.</summary>
        public static void Destroy(Object obj)
        {
            // Destroying a component here marks its whole GameObject and every child as destroyed,
            // unlike Unity, which removes only that component.
            foreach (var o in (obj as GameObject ?? ((Component)obj).gameObject).Tree())
                o.destroyed = true;
        }

        /// <summary>An asset such as a material goes at once.</summary>
        public static void DestroyImmediate(Object obj) { obj.destroyed = true; }

        static bool Gone(Object o) => o is null || o.destroyed || o is Component c && c.gameObject.destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) && Gone(b) || ReferenceEquals(a, b) && !Gone(a);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awoken, started;
    }

    public class MonoBehaviour : Behaviour { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    public class GameObject : Object
    {
        public int layer;
        public string tag = "Untagged";
        public bool activeSelf = true;
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();

        /// <summary>A new object in the current scene.</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.scene.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity calls Awake at once when a component is added to an active object, and on
            // Instantiate; here Awake waits for the next Engine.Frame.
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>
        /// Inactive descendants are included here, unlike Unity, whose default leaves out
        /// components on inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => Tree().SelectMany(o => o.components.OfType<T>()).ToArray();

        /// <summary>This object and all below it.</summary>
        internal IEnumerable<GameObject> Tree() =>
            new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Tree()));

        /// <summary>The active object of that name in the current scene.</summary>
        public static GameObject Find(string name) => Engine.Live().FirstOrDefault(o => o.name == name);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(o => o.tag == tag).ToArray();

        internal GameObject Copy(Transform parent, Vector3 offset)
        {
            var copy = new GameObject(name) { layer = layer, tag = tag, activeSelf = activeSelf };
            copy.transform.parent = parent;
            copy.transform.position = transform.position + offset;
            copy.transform.eulerAngles = transform.eulerAngles;
            copy.transform.localScale = transform.localScale;
            foreach (var c in components)
            {
                var clone = c.Clone();
                clone.gameObject = copy;
                if (clone is Behaviour b)
                    b.awoken = b.started = false;
                if (clone is MeshRenderer r)
                    r.material = r.sharedMaterial;
                copy.components.Add(clone);
            }
            foreach (var child in transform.children)
                child.gameObject.Copy(copy.transform, offset);
            return copy;
        }
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        /// <summary>Pitch (x) and yaw (y), in degrees.</summary>
        public Vector3 eulerAngles;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>The parent; a child does not follow its parent's position.</summary>
        public Transform parent
        {
            get => _parent;
            set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
        }
        public Quaternion rotation
        {
            get => new Quaternion { eulerAngles = eulerAngles };
            set => eulerAngles = value.eulerAngles;
        }
        public Vector3 forward
        {
            get
            {
                double pitch = eulerAngles.x * Math.PI / 180, yaw = eulerAngles.y * Math.PI / 180;
                return new Vector3((float)(Math.Sin(yaw) * Math.Cos(pitch)), (float)-Math.Sin(pitch), (float)(Math.Cos(yaw) * Math.Cos(pitch)));
            }
        }
        public Vector3 right
        {
            get
            {
                double yaw = eulerAngles.y * Math.PI / 180;
                return new Vector3((float)Math.Cos(yaw), 0, (float)-Math.Sin(yaw));
            }
        }
        public Transform GetChild(int index) => children[index];

        /// <summary>Turns forward at the target, pitch included.</summary>
        public void LookAt(Transform target)
        {
            var d = target.position - position;
            eulerAngles = new Vector3((float)(-Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) * 180 / Math.PI),
                (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI), 0);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
        internal static float time;
    }

    public static class Application
    {
        public static void Quit() { Engine.quit = true; }
    }

    /// <summary>
    /// The host's side of the engine: it registers a builder for each scene's build index, then
    /// calls Frame once a frame.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> scene = new List<GameObject>();
        static Action[] _builders;
        internal static int pending = -1;
        public static int sceneIndex { get; private set; }
        public static bool quit;

        /// <summary>Starts a run: fresh time, input and saved values, then scene 0.</summary>
        public static void Start(params Action[] builders)
        {
            _builders = builders;
            quit = false;
            pending = -1;
            Time.timeScale = 1;
            Time.frameCount = 0;
            PlayerPrefs.values.Clear();
            Input.held.Clear();
            Input.axes.Clear();
            Input.last.Clear();
            Load(0);
        }

        /// <summary>A template outside every scene: it never updates and Find never returns it.</summary>
        public static GameObject Prefab(GameObject template)
        {
            foreach (var o in template.Tree())
                scene.Remove(o);
            return template;
        }

        /// <summary>The active objects of the current scene.</summary>
        public static IEnumerable<GameObject> Live() => scene.Where(o => !o.destroyed && o.activeInHierarchy);

        static void Load(int index)
        {
            scene.Clear();
            Physics.contacts.Clear();
            sceneIndex = index;
            Time.timeSinceLevelLoad = 0;
            _builders[index]();
        }

        /// <summary>One frame of the given length in seconds.</summary>
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            var behaviours = Live().SelectMany(o => o.components.OfType<Behaviour>()).ToList();
            foreach (var b in behaviours.Where(b => !b.awoken))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (var b in behaviours.Where(b => !b.started && Runs(b)))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in behaviours.Where(Runs))
                Send(b, "Update");
            Physics.Step(Live().ToList(), Time.deltaTime);
            // OnRenderImage gets null for both textures here, unlike Unity, which passes the
            // rendered source and the target.
            foreach (var b in Live().Where(o => o.GetComponent<Camera>() != null).SelectMany(o => o.components.OfType<Behaviour>()).Where(Runs).ToList())
                Send(b, "OnRenderImage", null, null);
            scene.RemoveAll(o => o.destroyed);
            Time.frameCount++;
            Input.last = new HashSet<string>(Input.held);
            if (pending >= 0)
            {
                Load(pending);
                pending = -1;
            }
        }

        static bool Runs(Behaviour b) => b.enabled && !b.gameObject.destroyed && b.gameObject.activeInHierarchy;

        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls the behaviour's method of that name, private or not, if it has one.</summary>
        internal static void Send(Behaviour b, string message, params object[] args)
        {
            var key = (b.GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
                _messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(b, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                // Logged and passed over, as the engine does.
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}
