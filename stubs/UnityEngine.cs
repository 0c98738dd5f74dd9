/*
 * Stand-in for the Unity engine (UnityEngine): the object model, the transform hierarchy, Unity's
 * lifecycle messages and the frame loop that a host drives through Engine.Frame, with a fixed
 * 0.02 s step. Plain, with only what the game's scripts call and a host needs to build a scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;
        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        /// <summary>
        /// Copies keep the original's name in this stub, while Unity appends "(Clone)". Only public
        /// fields are carried over, whereas Unity also copies private fields marked for
        /// serialization.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object { return Engine.Clone(original); }

        /// <summary>
        /// Destroying a component here destroys its whole GameObject, children included, and takes
        /// effect at once. Unity removes only that component and finishes destruction after the
        /// current frame's update.
        /// </summary>
        public static void Destroy(Object o) { Engine.Destroy(o); }

        public static T FindObjectOfType<T>() where T : class
        {
            foreach (GameObject g in Engine.objects)
                if (g.activeInHierarchy && g.GetComponent<T>() != null)
                    return g.GetComponent<T>();
            return null;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool active = true, woken;
        internal List<Component> components = new List<Component>();
        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = Attach(new Transform());
            Engine.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool was = activeInHierarchy;
            active = value;
            if (Engine.running && was != activeInHierarchy)
                Engine.Activate(this, value);
        }

        internal T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = Attach(new T());
            if (woken && activeInHierarchy)
                Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return components.FindAll(c => c is T && !c.destroyed).ConvertAll(c => (T)(object)c).ToArray();
        }

        /// <summary>This object first, then its active children depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (Transform child in transform.children)
                if (child.gameObject.activeSelf && (found = child.gameObject.GetComponentInChildren<T>()) != null)
                    return found;
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.GetComponent<T>() != null)
                    return t.GetComponent<T>();
            return default(T);
        }

        /// <summary>
        /// An undefined tag gives null in this stub, unlike Unity, which throws for a tag that is
        /// not defined in its tag manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public bool CompareTag(string t) { return gameObject.tag == t; }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (gameObject.woken && gameObject.activeInHierarchy)
                    Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string method, float time) { Engine.timers.Add(new Engine.Timer { owner = this, method = method, due = Time.time + time }); }

        public void InvokeRepeating(string method, float time, float repeatRate)
        {
            Engine.timers.Add(new Engine.Timer { owner = this, method = method, due = Time.time + time, repeat = repeatRate });
        }

        public void CancelInvoke(string method) { Engine.timers.RemoveAll(t => t.owner == this && t.method == method); }

        /// <summary>
        /// Only the by-name form exists and nothing is returned, while Unity's StartCoroutine
        /// returns a Coroutine handle.
        /// </summary>
        public void StartCoroutine(string method)
        {
            Engine.Timer routine = new Engine.Timer { owner = this, method = method, routine = (IEnumerator)Engine.Call(this, method) };
            Engine.routines.Add(routine);
            Engine.Resume(routine);
        }

        public void StopCoroutine(string method) { Engine.routines.RemoveAll(r => r.owner == this && r.method == method); }

        public void StopAllCoroutines() { Engine.routines.RemoveAll(r => r.owner == this); }
    }

    public class Transform : Component
    {
        public Vector3 localPosition, localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }

        public Vector3 lossyScale { get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.rotation * Vector3.Scale(parent.lossyScale, localPosition) + parent.position; }
            set
            {
                if (parent == null)
                    localPosition = value;
                else
                {
                    Vector3 p = Quaternion.Inverse(parent.rotation) * (value - parent.position), s = parent.lossyScale;
                    localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
                }
            }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        /// <summary>
        /// Only direct children whose name matches exactly are found. Unity's Transform.Find also
        /// accepts a path such as "child/grandchild".
        /// </summary>
        public Transform Find(string n) { return children.Find(c => c.name == n); }

        /// <summary>
        /// With worldPositionStays, this stub keeps world position and rotation but not world
        /// scale, which Unity also preserves by adjusting localScale.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            if (parent != null)
                parent.children.Remove(this);
            parentTransform = p;
            if (p != null)
                p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float time;
        /// <summary>
        /// deltaTime stays at the fixed 0.02 s step for every frame, whereas Unity measures it anew
        /// each frame.
        /// </summary>
        public static float deltaTime = Engine.Step;
    }

    /// <summary>The frame loop and lifecycle that the engine runs; a host calls Reset, builds a scene and calls Frame.</summary>
    public static class Engine
    {
        public const float Step = 0.02f;
        public static List<GameObject> objects = new List<GameObject>();
        internal static bool running;

        internal class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public float due, repeat;
            public IEnumerator routine;
        }
        internal static List<Timer> timers = new List<Timer>(), routines = new List<Timer>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Reset(int seed = 1)
        {
            objects.Clear();
            timers.Clear();
            routines.Clear();
            Physics.touching.Clear();
            running = false;
            Time.time = 0;
            Random.InitState(seed);
        }

        public static void Frame()
        {
            if (!running)
            {
                running = true;
                foreach (GameObject g in objects.ToArray())
                    if (!g.woken && g.activeInHierarchy)
                        WakeObject(g);
            }
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
                if (!b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            // FixedUpdate runs exactly once per frame here. Unity runs it once for each fixed step
            // that fits in the elapsed time, which can be zero or several per frame.
            Send("FixedUpdate");
            Physics.Simulate();
            Send("Update");
            foreach (Timer t in timers.ToArray())
                if (t.due <= Time.time + 0.001f && timers.Contains(t))
                {
                    if (t.repeat > 0)
                        t.due += t.repeat;
                    else
                        timers.Remove(t);
                    Call(t.owner, t.method);
                }
            foreach (Timer r in routines.ToArray())
                if (r.due <= Time.time + 0.001f && routines.Contains(r))
                    Resume(r);
            foreach (Animator a in Live<Animator>())
                a.Advance();
            Send("LateUpdate");
            Time.time += Step;
        }

        static IEnumerable<T> Live<T>() where T : Behaviour
        {
            foreach (GameObject g in objects.ToArray())
                foreach (Component c in g.components.ToArray())
                    if (c is T b && b.isEnabled && !b.destroyed && g.activeInHierarchy)
                        yield return b;
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
                if (b.started && b.isEnabled && b.gameObject.activeInHierarchy)
                    Call(b, message);
        }

        internal static void Resume(Timer r)
        {
            if (r.routine == null || !r.routine.MoveNext())
                routines.Remove(r);
            else
                r.due = Time.time + (r.routine.Current is WaitForSeconds w ? w.seconds : Step / 2);
        }

        /// <summary>Sends a message to every script on the object, disabled ones too, as triggers and animation events do.</summary>
        internal static void SendMessage(GameObject g, string message, params object[] args)
        {
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour)
                    Call(c, message, args);
        }

        internal static object Call(Component c, string message, params object[] args)
        {
            if (c.destroyed)
                return null;
            Type type = c.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null; t = t.BaseType)
                    m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        x => x.Name == message && x.GetParameters().Length == args.Length);
                methods[(type, message)] = m;
            }
            try
            {
                return m == null ? null : m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("Exception in " + type.Name + "." + message + ": " + e.InnerException);
                return null;
            }
        }

        internal static void Wake(Component c)
        {
            if (c is MonoBehaviour)
                Call(c, "Awake");
            if (c is MonoBehaviour b && b.isEnabled)
                Call(c, "OnEnable");
        }

        static void WakeObject(GameObject g)
        {
            g.woken = true;
            Component[] list = g.components.ToArray();
            foreach (Component c in list)
                if (c is MonoBehaviour)
                    Call(c, "Awake");
            foreach (Component c in list)
                if (c is MonoBehaviour b && b.isEnabled && g.activeInHierarchy)
                    Call(c, "OnEnable");
        }

        /// <summary>An object and its active children become active or inactive in the hierarchy.</summary>
        internal static void Activate(GameObject g, bool on)
        {
            if (on && !g.woken)
                WakeObject(g);
            else if (g.woken)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour b)
                    {
                        if (!on)
                            routines.RemoveAll(r => r.owner == b);
                        if (b.isEnabled)
                            Call(b, on ? "OnEnable" : "OnDisable");
                    }
            foreach (Transform child in g.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Activate(child.gameObject, on);
        }

        internal static void Destroy(Object o)
        {
            GameObject g = o as GameObject ?? ((Component)o).gameObject;
            if (running && g.activeInHierarchy)
                Activate(g, false);
            g.destroyed = true;
            foreach (Transform t in g.transform.children.ToArray())
                Destroy(t.gameObject);
            foreach (Component c in g.components)
            {
                c.destroyed = true;
                timers.RemoveAll(t => t.owner == c);
            }
            objects.Remove(g);
            g.transform.SetParent(null);
        }

        /// <summary>Copies the whole hierarchy with its components and public fields; inside references point at the copy.</summary>
        internal static T Clone<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                for (Type t = pair.Key.GetType(); pair.Key is Component && t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        f.SetValue(pair.Value, MapValue(f.GetValue(pair.Key), map));
            if (running && copy.activeInHierarchy)
                Activate(copy, true);
            return (T)map[original];
        }

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped))
                return mapped;
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(MapValue(array.GetValue(i), map), i);
                return copy;
            }
            return value;
        }

        static GameObject CopyTree(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(g.name) { tag = g.tag, layer = g.layer, active = g.active };
            map[g] = copy;
            map[g.transform] = copy.transform;
            foreach (Component c in g.components)
                if (!(c is Transform))
                {
                    Component k = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
                    if (k is Behaviour b)
                        b.isEnabled = ((Behaviour)c).isEnabled;
                    map[c] = k;
                }
            if (parent != null)
                copy.transform.SetParent(parent, false);
            foreach (Transform child in g.transform.children)
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    /// <summary>Saved values, kept in a plain text file whose path the host sets.</summary>
    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, string> values = new Dictionary<string, string>();

        public static void Load(string file)
        {
            path = file;
            values.Clear();
            if (System.IO.File.Exists(path))
                foreach (string line in System.IO.File.ReadAllLines(path))
                    values[line.Substring(0, line.IndexOf('\t'))] = line.Substring(line.IndexOf('\t') + 1);
        }

        /// <summary>
        /// Every Set rewrites the whole file at once. Unity keeps changes in memory and writes them
        /// on PlayerPrefs.Save or on quitting.
        /// </summary>
        static void Set(string key, string value)
        {
            values[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in values)
                lines.Add(pair.Key + "\t" + pair.Value);
            if (path != null)
                System.IO.File.WriteAllLines(path, lines);
        }

        static System.Globalization.CultureInfo Invariant { get { return System.Globalization.CultureInfo.InvariantCulture; } }
        public static void SetInt(string key, int value) { Set(key, value.ToString(Invariant)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString(Invariant)); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key) { return HasKey(key) && int.TryParse(values[key], out int v) ? v : 0; }
        public static float GetFloat(string key) { return HasKey(key) ? float.Parse(values[key], Invariant) : 0; }
        public static string GetString(string key) { return HasKey(key) ? values[key] : ""; }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool isPlaying;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// PlayOneShot does nothing in this stub and leaves isPlaying unchanged; Unity plays the
        /// clip once over the source.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) { }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() { isPlaying = true; }
    }

    public class Camera : Behaviour
    {
        public float[] layerCullDistances = new float[32];

        public static Camera main
        {
            get
            {
                GameObject g = Engine.objects.Find(o => o.tag == "MainCamera" && o.activeInHierarchy && o.GetComponent<Camera>() != null && o.GetComponent<Camera>().enabled);
                return g == null ? null : g.GetComponent<Camera>();
            }
        }
    }

    public static class QualitySettings
    {
        static int level;
        public static void SetQualityLevel(int index) { level = index; }
        public static int GetQualityLevel() { return level; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Random
    {
        static System.Random random = new System.Random(1);
        public static void InitState(int seed) { random = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : min + random.Next(max - min); }
        /// <summary>
        /// The result never reaches max here, because NextDouble stays below 1, and the same holds
        /// for value below. Unity's float Range and value may return max or 1 itself.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
        public static float value { get { return (float)random.NextDouble(); } }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do
                    v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                while (v.sqrMagnitude > 1);
                return v;
            }
        }
    }
}
