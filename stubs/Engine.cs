// Stand-in for the engine itself: the frame loop (Engine, which the example host drives), Time,
// Application, Debug, PlayerPrefs kept in a file, JsonUtility (handed on to Newtonsoft.Json) and the
// inspector attributes. Own code, written from the scripts' calls; no window, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Engine
    {
        // every object in the scene, in the order they were made
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int frame;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public Func<bool> ready;
            public int frame;
        }

        // one frame: Start, FixedUpdate, physics, Update, coroutines, LateUpdate, Destroy, then time moves on
        public static void RunFrame()
        {
            for (List<MonoBehaviour> fresh; (fresh = Behaviours(false)).Count > 0;)
            {
                foreach (MonoBehaviour behaviour in fresh)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            // FixedUpdate runs exactly once a frame here, before the physics step and with the
            // same deltaTime as Update; Unity runs it on its own fixed timestep, zero or more
            // times per frame.
            Each("FixedUpdate");
            Physics.Step();
            Each("Update");
            foreach (Routine routine in routines.ToList())
            {
                if (routine.owner.gameObject.destroyed || !routine.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(routine);
                }
                else if (routine.frame < frame && routine.ready() && !Resume(routine))
                {
                    routines.Remove(routine);
                }
            }
            Each("LateUpdate");
            foreach (GameObject obj in destroyed.ToList())
            {
                obj.transform.parent?.children.Remove(obj.transform);
                foreach (GameObject gone in Tree(obj))
                {
                    gone.destroyed = true;
                    objects.Remove(gone);
                }
            }
            destroyed.Clear();
            Input.previous = new HashSet<KeyCode>(Input.held);
            Time.now += Time.deltaTime;
            frame++;
        }

        // an empty scene at time 0, for a new run in the same process
        public static void Reset()
        {
            objects.Clear();
            destroyed.Clear();
            routines.Clear();
            frame = 0;
            Time.now = 0;
            Application.targetFrameRate = -1;
            PlayerPrefs.prefs = null;
            Input.held.Clear();
            Input.previous.Clear();
            InputSystem.InputSystem.devices.RemoveAll(d => d is Gamepad);
        }

        static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.SelectMany(c => Tree(c.gameObject)));

        internal static List<T> Active<T>() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        static List<MonoBehaviour> Behaviours(bool started) => Active<MonoBehaviour>().Where(b => b.started == started).ToList();

        static void Each(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours(true))
            {
                Send(behaviour, message);
            }
        }

        // messages are found by name, private or public; what one throws is logged and the frame goes on
        internal static void Send(Component target, string message, params object[] args)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                method = messages[(type, message)] = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                method?.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static void SendAll(GameObject target, string message, object arg)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList())
            {
                Send(behaviour, message, arg);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (Resume(routine))
            {
                routines.Add(routine);
            }
        }

        // runs a coroutine to its next yield; false once it has ended or thrown
        static bool Resume(Routine routine)
        {
            try
            {
                if (!routine.body.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return false;
            }
            double since = Time.now;
            object wait = routine.body.Current;
            routine.frame = frame;
            routine.ready = wait is WaitForSeconds seconds ? () => Time.now >= since + seconds.seconds - 1e-6
                : wait is WaitUntil until ? until.predicate
                : () => true;
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public static class Time
    {
        internal static double now;
        /// <summary>
        /// Fixed at 1/targetFrameRate, or 1/60 when none is set, so a rate of 30 gives about
        /// 0.0333; Unity measures each frame's real duration instead.
        /// </summary>
        public static float deltaTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
    }

    public static class Application
    {
        static string dataPath;
        public static int targetFrameRate = -1;

        // a per-user folder, made when missing; a test or host may point it elsewhere
        public static string persistentDataPath
        {
            get
            {
                dataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "gravity_platformer");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Unity's persistentDataPath is read-only and built from the company and product
            // names; this setter is the stub's own, and it drops the cached prefs so they load
            // from the new folder.
            set
            {
                dataPath = value;
                PlayerPrefs.prefs = null;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
    }

    // kept in prefs.json in the data folder, written on each change, so they last between runs
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> prefs;

        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        static Dictionary<string, string> Prefs => prefs ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
            : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "") =>
            Prefs.TryGetValue(key, out string value) ? value : defaultValue;

        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        /// <summary>
        /// Unity keeps PlayerPrefs in a platform store and saves them on Save or quit; here each
        /// changed value rewrites prefs.json at once, and storing the value already held writes
        /// nothing.
        /// </summary>
        public static void SetString(string key, string value)
        {
            if (GetString(key, null) != value)
            {
                Prefs[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs, Formatting.Indented));
            }
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft rules apply here: public properties are written and private [SerializeField]
        /// fields are not, while Unity's JsonUtility writes only public and [SerializeField]
        /// fields.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint) =>
            JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}

namespace UnityEngine.Events
{
    // testMovement.cs names this namespace in a using; nothing in it is called
    public class UnityEvent { }
}
