// Stand-in for the Unity engine (not Unity's code): objects, components, the scene, the frame loop,
// input, time and player prefs, each doing the plain thing that the game's scripts need.
// Host is the stand-in's one addition: the program that plays the engine's part runs frames with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original) => original.Clone(true);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Instantiate(original, position, rotation, null);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject copy = original.Clone(true);
            copy.transform.parent = parent;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Host.destroying.Add(obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Component =>
            Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public Component[] GetComponents(Type type) => gameObject.GetComponents(type);

        internal Component Copy()
        {
            // A shallow copy: fields that point into the copied hierarchy still point to the
            // originals, and arrays and lists are shared, while Unity's Instantiate copies them
            // and redirects such references to the new copies.
            var copy = (Component)MemberwiseClone();
            if (copy is MonoBehaviour behaviour) behaviour.started = false;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Func<bool> ready;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        /// <summary>
        /// Any string is accepted and matched here; Unity throws when a tag that is not defined in
        /// its tag manager is set or searched for.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        /// <summary>A Transform type among the components (RectTransform) becomes the object's transform.</summary>
        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            Type transformType = components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform);
            transform = (Transform)Activator.CreateInstance(transformType);
            Attach(transform);
            Host.objects.Add(this);
            foreach (Type type in components.Where(t => t != transformType)) AddComponent(type);
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType);
            Attach(component);
            Host.Call(component, "Awake");
            return component;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(string type) =>
            components.FirstOrDefault(c => c.GetType().Name == type || c.GetType().FullName == type);
        public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();

        /// <summary>
        /// Names match whole here; Unity also reads a name with slashes as a path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Host.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();

        /// <summary>
        /// Every primitive here gets a box collider and no mesh; Unity gives each shape a matching
        /// collider, such as a SphereCollider for a sphere.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) =>
            new GameObject(type.ToString(), typeof(Renderer), typeof(BoxCollider));

        /// <summary>Copies the object, its components and its children into the scene.</summary>
        internal GameObject Clone(bool root)
        {
            var copy = new GameObject(root ? name + "(Clone)" : name, transform.GetType()) { tag = tag, layer = layer, active = active };
            copy.transform.CopyPose(transform);
            var added = components.Where(c => !(c is Transform)).Select(c => c.Copy()).ToList();
            added.ForEach(copy.Attach);
            foreach (Transform child in transform.children)
            {
                Transform childCopy = child.gameObject.Clone(false).transform;
                childCopy.parent = copy.transform;
                childCopy.CopyPose(child);
            }
            added.ForEach(c => Host.Call(c, "Awake"));
            return copy;
        }
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal void CopyPose(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
        }

        /// <summary>Setting the parent keeps the world pose.</summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = p;
                rotation = r;
                localScale = _parent == null ? s : Divide(s, _parent.lossyScale);
            }
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }
        public Vector3 forward => rotation * Vector3.forward;

        internal static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        public void Translate(Vector3 translation) => position += TransformDirection(translation);
        public void Translate(Vector3 translation, Transform relativeTo) =>
            position += relativeTo ? relativeTo.TransformDirection(translation) : translation;
        public void LookAt(Vector3 worldPosition, Vector3 worldUp) =>
            rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    /// <summary>The stand-in's addition for the program that plays the engine's part.</summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroying = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int frameCount;
        internal static int? levelToLoad;

        /// <summary>Builds the scene of the given index; Application.LoadLevel calls it.</summary>
        public static Action<int> sceneLoader;

        /// <summary>Keeps an object and its children out of the scene, as a prefab: not updated, not found.</summary>
        public static GameObject MakePrefab(GameObject prefab)
        {
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform.children) MakePrefab(child.gameObject);
            return prefab;
        }

        /// <summary>Empties the scene, its coroutines and the input.</summary>
        public static void Clear()
        {
            foreach (GameObject o in objects.ToArray()) Kill(o);
            coroutines.Clear();
            destroying.Clear();
            levelToLoad = null;
            Input.Reset();
        }

        /// <summary>Runs one frame in Unity's order.</summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours) Call(b, "Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                GameObject owner = c.owner.gameObject;
                // A coroutine ends here only when its object is destroyed or inactive; one whose
                // behaviour alone was destroyed runs on, unlike Unity, which stops it with the
                // behaviour.
                if (owner == null || !owner.activeInHierarchy) coroutines.Remove(c);
                else if (c.ready()) Step(c);
            }
            foreach (MonoBehaviour b in Behaviours()) Call(b, "LateUpdate");
            // Physics runs once per frame after LateUpdate here, with the frame's delta; Unity
            // simulates it on its fixed timestep before Update.
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>().Where(r => !r.isKinematic))
            {
                if (body.useGravity) body.velocity += Physics.gravity * deltaTime;
                body.velocity *= Mathf.Clamp(1 - body.drag * deltaTime, 0, 1);
                body.transform.position += body.velocity * deltaTime;
            }
            foreach (Object o in destroying.ToArray())
            {
                if (o is GameObject g) Kill(g);
                else if (o is Component c)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
                else o.destroyed = true;
            }
            destroying.Clear();
            if (levelToLoad is int level)
            {
                Clear();
                sceneLoader?.Invoke(level);
            }
            Input.EndFrame();
        }

        static List<MonoBehaviour> Behaviours() =>
            Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToList();

        static void Kill(GameObject o)
        {
            foreach (Transform child in o.transform.children.ToArray()) Kill(child.gameObject);
            o.transform.parent?.children.Remove(o.transform);
            o.destroyed = true;
            o.components.ForEach(c => c.destroyed = true);
            objects.Remove(o);
        }

        /// <summary>Calls a message (Awake, Start, Update, LateUpdate) where the script has it.</summary>
        internal static void Call(Component component, string message)
        {
            // This also skips Awake, never to run later, for a disabled script or an object not
            // active in the hierarchy; Unity calls Awake on disabled scripts and runs it once an
            // inactive object is first activated.
            if (!(component is MonoBehaviour b) || !b.enabled || component.destroyed || !component.gameObject.activeInHierarchy) return;
            Type type = component.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
                messages[(type, message)] = method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try { method?.Invoke(component, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        /// <summary>Runs a coroutine to its next yield; null waits a frame, WaitForSeconds game time, WWW its answer.</summary>
        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more)
            {
                coroutines.Remove(c);
                return;
            }
            int frame = frameCount;
            float until = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            WWW www = c.routine.Current as WWW;
            // Any other yielded value, a Coroutine included, waits one frame here; Unity waits for
            // a yielded coroutine to finish.
            c.ready = () => www != null ? www.isDone : until > 0 ? Time.time >= until : frameCount > frame;
        }
    }

    public static class Application
    {
        /// <summary>
        /// Never read here: frames run only when Host.Frame is called.
        /// </summary>
        public static int targetFrameRate = -1;
        /// <summary>Clears the scene at the end of the frame and has the host build the level again.</summary>
        public static void LoadLevel(int index) => Host.levelToLoad = index;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size; Unity reports the real window or screen size.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
    }

    public enum KeyCode { None, F, LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt }

    /// <summary>Input for the host to set: SetMouseButton and SetKey hold a button or key down until released.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        /// <summary>
        /// The mouse position at the end of the last frame; GetAxis gives the raw pixel difference
        /// from it and 0 for any other axis name, where Unity scales the difference by the axis
        /// sensitivity and throws for an axis that is not set up.
        /// </summary>
        static Vector3 mouseBefore;
        static readonly bool[] buttons = new bool[3], buttonsBefore = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();

        public static void SetMouseButton(int button, bool down) => buttons[button] = down;
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) keys.Add(key);
            else keys.Remove(key);
        }

        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttons[button] && !buttonsBefore[button];
        public static bool GetMouseButtonUp(int button) => !buttons[button] && buttonsBefore[button];
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !keysBefore.Contains(key);

        /// <summary>"Mouse X" and "Mouse Y": the mouse's movement since the last frame.</summary>
        public static float GetAxis(string axisName) =>
            axisName == "Mouse X" ? mousePosition.x - mouseBefore.x : axisName == "Mouse Y" ? mousePosition.y - mouseBefore.y : 0;

        internal static void EndFrame()
        {
            mouseBefore = mousePosition;
            buttons.CopyTo(buttonsBefore, 0);
            keysBefore.Clear();
            keysBefore.UnionWith(keys);
        }

        internal static void Reset()
        {
            Array.Clear(buttons);
            keys.Clear();
            EndFrame();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
        /// <summary>
        /// These draw nothing here; in Unity the lines show in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default) { }
    }

    /// <summary>Kept in a JSON file beside the program, so that progress survives a restart.</summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        public static string path = Path.Combine(AppContext.BaseDirectory, "playerprefs.json");
        static Store store;
        static Store Data => store ??= File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) : new Store();
        static void Save() => File.WriteAllText(path, JsonConvert.SerializeObject(store));

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
        /// <summary>
        /// Each set writes the whole file at once; Unity keeps changes in memory until
        /// PlayerPrefs.Save or the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Data.ints[key] = value;
            Save();
        }
        public static void SetString(string key, string value)
        {
            Data.strings[key] = value;
            Save();
        }
        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }
    }

    public static class SystemInfo
    {
        /// <summary>Stable for this machine: a hash of its name.</summary>
        public static readonly string deviceUniqueIdentifier =
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }
}
