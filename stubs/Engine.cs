// Stand-in for the Unity engine's player loop and its static services (Time, PlayerPrefs, Input,
// Screen, Application, Debug). Engine.Step runs frames of 0.02 s of real time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        internal static int frame;
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Collider> colliders = new List<Collider>();
        internal static List<Rigidbody> bodies = new List<Rigidbody>();
        internal static List<Camera> cameras = new List<Camera>();
        internal static List<AudioSource> audioSources = new List<AudioSource>();
        static bool loading;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Drops the whole scene and resets time, input, screen, platform and preferences, as a
        /// fresh launch has them.
        /// </summary>
        public static void Reset()
        {
            frame = 0;
            behaviours = new List<MonoBehaviour>();
            coroutines = new List<Coroutine>();
            colliders = new List<Collider>();
            bodies = new List<Rigidbody>();
            cameras = new List<Camera>();
            audioSources = new List<AudioSource>();
            Physics.contacts = new HashSet<(Collider, Collider)>();
            Time.Reset();
            Input.Release();
            Input.mousePosition = Vector3.zero;
            Screen.Reset();
            Application.platform = RuntimePlatform.LinuxPlayer;
            PlayerPrefs.Reset();
            Debug.lines.Clear();
        }

        /// <summary>
        /// Builds a scene as the engine loads one: every object and link first, then Awake and
        /// OnEnable on the active scripts, in creation order.
        /// </summary>
        public static void Load(Action build)
        {
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    Awaken(behaviour);
                }
            }
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                frame++;
                Time.Advance();
                StartPending();
                // FixedUpdate runs exactly once per frame in this stub, whatever timeScale or
                // fixedDeltaTime hold, unlike Unity, which runs it zero or more times per frame as
                // scaled time builds up, and not at all while timeScale is 0.
                Call("FixedUpdate");
                Physics.Simulate();
                StartPending();
                Call("Update");
                foreach (Coroutine coroutine in coroutines.ToArray())
                {
                    if (coroutine.Ready)
                    {
                        coroutine.Advance();
                    }
                }
                coroutines.RemoveAll(c => c.done);
                Call("LateUpdate");
                foreach (AudioSource source in audioSources.ToArray())
                {
                    source.Advance(Time.unscaledDeltaTime);
                }
            }
        }

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                behaviours.Add(behaviour);
            }
            else if (component is Collider collider)
            {
                colliders.Add(collider);
            }
            else if (component is Rigidbody body)
            {
                bodies.Add(body);
            }
            else if (component is Camera camera)
            {
                cameras.Add(camera);
            }
            else if (component is AudioSource source)
            {
                audioSources.Add(source);
            }
        }

        static void StartPending()
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.isActiveAndEnabled)
                {
                    EnsureStarted(behaviour);
                }
            }
        }

        static void EnsureStarted(MonoBehaviour behaviour)
        {
            if (!behaviour.started)
            {
                behaviour.started = true;
                Invoke(behaviour, "Start", null);
            }
        }

        static void Call(string message)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.isActiveAndEnabled)
                {
                    EnsureStarted(behaviour);
                    Invoke(behaviour, message, null);
                }
            }
        }

        internal static void Awaken(MonoBehaviour behaviour)
        {
            if (loading)
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Invoke(behaviour, "Awake", null);
            }
            if (behaviour.enabled)
            {
                Invoke(behaviour, "OnEnable", null);
            }
        }

        /// <summary>
        /// Runs Awake and OnEnable on scripts that have just become active in the hierarchy, and
        /// stops the coroutines of those that have just stopped being active.
        /// </summary>
        internal static void ActivationChanged(GameObject root, bool wasActive)
        {
            bool isActive = root.activeInHierarchy;
            if (isActive == wasActive)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (isActive && behaviour.gameObject.activeInHierarchy)
                {
                    Awaken(behaviour);
                }
                else if (!isActive)
                {
                    behaviour.StopAllCoroutines();
                }
            }
        }

        /// <summary>
        /// Calls the named method, private ones included, on every script of the targets that are
        /// active, with the targets' scripts gathered before any is called.
        /// </summary>
        internal static void Send(List<GameObject> targets, string message, object argument, SendMessageOptions options)
        {
            List<MonoBehaviour> receivers = new List<MonoBehaviour>();
            foreach (GameObject target in targets)
            {
                if (target.activeInHierarchy)
                {
                    receivers.AddRange(target.GetComponents<MonoBehaviour>());
                }
            }
            bool received = false;
            foreach (MonoBehaviour receiver in receivers)
            {
                received |= Invoke(receiver, message, argument);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + message + " has no receiver!");
            }
        }

        static bool Invoke(MonoBehaviour behaviour, string message, object argument)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), message);
            if (method == null)
            {
                return false;
            }
            object[] arguments = method.GetParameters().Length == 0 ? null : new[] { argument };
            Guard(() => method.Invoke(behaviour, arguments), behaviour);
            return true;
        }

        static MethodInfo FindMethod(Type type, string message)
        {
            if (methods.TryGetValue((type, message), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == message && method.GetParameters().Length <= 1)
                    {
                        found = method;
                        break;
                    }
                }
            }
            methods[(type, message)] = found;
            return found;
        }

        /// <summary>
        /// A script's exception is logged and the frame goes on, as in the engine.
        /// </summary>
        internal static T Guard<T>(Func<T> call, Object context)
        {
            try
            {
                return call();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Debug.LogError(inner.GetType().Name + " in " + context.name + ": " + inner.Message + "\n" + inner.StackTrace);
                return default(T);
            }
        }

        /// <summary>
        /// Clones an object with its children and components, at the root, named "(Clone)". Script
        /// fields are copied as the engine serializes them; references into the cloned hierarchy
        /// point at the clones.
        /// </summary>
        internal static Object Clone(Object original)
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> sources = new List<Component>();
            GameObject copy = CloneTree(source, map, sources);
            foreach (Component component in sources)
            {
                CopyFields(component, (Component)map[component], map);
            }
            copy.transform.position = source.transform.position;
            copy.transform.rotation = source.transform.rotation;
            copy.transform.localScale = source.transform.lossyScale;
            copy.name = source.name + "(Clone)";
            if (copy.activeSelf)
            {
                ActivationChanged(copy, false);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.tag = source.tag;
            copy.SetActiveSilently(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rect)
            {
                ((RectTransform)copy.transform).sizeDelta = rect.sizeDelta;
            }
            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = clone;
                sources.Add(component);
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, sources);
                childCopy.transform.SetParentSilently(copy.transform);
            }
            return copy;
        }

        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour))
                {
                    continue;
                }
                bool builtIn = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute), false);
                    // Only public fields of value, string, engine-object or List types are copied
                    // here, unlike Unity's Instantiate, which also copies private fields marked
                    // SerializeField and arrays.
                    if (field.IsInitOnly || (!builtIn && !(serialized && Serializable(field.FieldType))))
                    {
                        continue;
                    }
                    object value = field.GetValue(source);
                    field.SetValue(target, builtIn && value is Material material ? new Material(material) : Remap(value, map));
                }
            }
        }

        static bool Serializable(Type type)
        {
            if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Serializable(type.GetGenericArguments()[0]);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is System.Collections.IList list && value.GetType().IsGenericType)
            {
                System.Collections.IList copy = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            return value;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
        }

        internal static void Advance()
        {
            unscaledDeltaTime = Engine.FrameTime;
            deltaTime = Engine.FrameTime * timeScale;
            time += deltaTime;
            unscaledTime += unscaledDeltaTime;
            // realtimeSinceStartup grows by the fixed frame time here, not by the wall clock,
            // unlike Unity, where it measures real time that has passed.
            realtimeSinceStartup += unscaledDeltaTime;
        }
    }

    /// <summary>
    /// Preferences live in memory; once a file is named they are read from it and written to it on
    /// each Set, so a later start sees the saves of an earlier one.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        internal static void Reset()
        {
            values = new Dictionary<string, object>();
            file = null;
        }

        public static void UseFile(string path)
        {
            file = path;
            values = new Dictionary<string, object>();
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string value = Uri.UnescapeDataString(parts[2]);
                values[Uri.UnescapeDataString(parts[1])] = parts[0] == "int" ? int.Parse(value, CultureInfo.InvariantCulture)
                    : parts[0] == "float" ? (object)float.Parse(value, CultureInfo.InvariantCulture) : value;
            }
        }

        static void Set(string key, object value)
        {
            values[key] = value;
            if (file == null)
            {
                return;
            }
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string kind = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                string text = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                lines.Add(kind + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(text));
            }
            // The whole file is rewritten on every Set in this stub, unlike Unity, which writes
            // preferences to disk on PlayerPrefs.Save or when the application quits.
            File.WriteAllLines(file, lines);
        }

        static T Get<T>(string key, T defaultValue)
        {
            return values.TryGetValue(key, out object value) && value is T t ? t : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    /// <summary>
    /// The pointer's position and button are set by the host and by tests.
    /// </summary>
    public static class Input
    {
        static bool down;
        public static Vector3 mousePosition;

        public static bool GetMouseButton(int button)
        {
            // Only button 0 can ever read as pressed here, unlike Unity, where buttons 1 and 2
            // report the right and middle buttons.
            return button == 0 && down;
        }

        public static void Press(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            down = true;
        }

        public static void Release()
        {
            down = false;
        }
    }

    public static class Screen
    {
        public static Resolution currentResolution;
        public static int width { get; private set; }
        public static int height { get; private set; }

        internal static void Reset()
        {
            // The screen starts at a fixed 1080 by 1920 in this stub, unlike Unity, which reports
            // the real display.
            currentResolution = new Resolution { width = 1080, height = 1920 };
            width = currentResolution.width;
            height = currentResolution.height;
        }

        /// <summary>
        /// The fullscreen argument is ignored here, unlike Unity, which applies it to
        /// Screen.fullScreen.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        static Screen()
        {
            Reset();
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        IPhonePlayer,
        Android,
        LinuxPlayer
    }

    public static class Application
    {
        /// <summary>
        /// In this stub the platform is a writable field fixed to LinuxPlayer until a test sets it,
        /// unlike Unity, where it is a read-only value naming the platform actually running.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        public static bool isEditor
        {
            // Always false here, unlike Unity, which gives true inside the editor.
            get { return false; }
        }

        public static void OpenURL(string url)
        {
            // Only logs the address here, unlike Unity, which opens it in the system's browser or
            // handler.
            Debug.Log("OpenURL: " + url);
        }
    }

    /// <summary>
    /// Prints each line as it comes and keeps it, so tests can read what was logged.
    /// </summary>
    public static class Debug
    {
        public static readonly List<string> lines = new List<string>();
        public static bool echo = true;

        public static void Log(object message)
        {
            Write(Convert.ToString(message, CultureInfo.InvariantCulture));
        }

        public static void LogError(object message)
        {
            // The "ERROR: " prefix belongs to this stub; Unity logs the message text unchanged and
            // marks it as an error by its log type.
            Write("ERROR: " + message);
        }

        static void Write(string line)
        {
            lines.Add(line);
            if (echo)
            {
                Console.WriteLine(line);
            }
        }
    }
}
