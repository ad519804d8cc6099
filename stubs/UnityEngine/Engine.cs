// A stand-in for the Unity engine: the frame loop that a host runs, time, input, the screen, the
// log and the application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        // Calls a message method of the behaviour, private ones included; an exception is logged.
        internal static void Call(MonoBehaviour b, string message)
        {
            MethodInfo m;
            var key = b.GetType().FullName + "." + message;
            if (!methods.TryGetValue(key, out m))
            {
                m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m == null) return;
            try
            {
                m.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static bool Live(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        // One frame: Start where due, then FixedUpdate, Update and LateUpdate, then the destroys.
        public static void RunFrame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            var behaviours = gameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(Live).ToList();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                if (Live(b)) Call(b, "Start");
            }
            // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
            // per frame at its own fixed step.
            foreach (var message in new[] { "FixedUpdate", "Update", "LateUpdate" })
            {
                foreach (var b in behaviours.Where(Live))
                {
                    Call(b, message);
                }
            }
            Input.EndFrame();
            DestroyPending();
        }

        /// <summary>
        /// No OnDisable or OnDestroy message is sent to what is destroyed here, unlike Unity.
        /// </summary>
        static void DestroyPending()
        {
            foreach (var o in toDestroy.ToList())
            {
                if (o is GameObject go)
                {
                    DestroyTree(go);
                }
                else
                {
                    o.destroyed = true;
                    if (o is Component c) c.gameObject.components.Remove(c);
                }
            }
            toDestroy.Clear();
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToList())
            {
                DestroyTree(child.gameObject);
            }
            go.transform.SetParentRaw(null);
            foreach (var c in go.components)
            {
                c.destroyed = true;
            }
            go.destroyed = true;
            gameObjects.Remove(go);
        }

        // Drops every object and resets time and input, for a new scene in the same process.
        public static void Reset()
        {
            gameObjects.Clear();
            toDestroy.Clear();
            Time.frameCount = 0;
            Time.time = 0;
            Input.EndFrame();
            Input.keysHeld.Clear();
            Input.mousePosition = Vector3.zero;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// This is always 0.02 here, so time grows by 0.02 each frame, while Unity gives the real,
        /// varying frame time.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Only these keys exist here, and they are numbered from zero, unlike Unity's KeyCode values.
    /// </summary>
    public enum KeyCode { F, G, H, J, T, Y, U, F5, F9 }

    // The host sets the input for the next frame; what happens once is cleared after the frame.
    public static class Input
    {
        public static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static readonly HashSet<string> keysHeld = new HashSet<string>();
        public static readonly HashSet<int> buttonsDown = new HashSet<int>();
        public static readonly HashSet<int> buttonsUp = new HashSet<int>();
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }

        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        /// <summary>
        /// A name that is not held gives false here, even an unknown name, which Unity rejects with
        /// an exception.
        /// </summary>
        public static bool GetKey(string name) { return keysHeld.Contains(name); }
        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }

        internal static void EndFrame()
        {
            keysUp.Clear();
            buttonsDown.Clear();
            buttonsUp.Clear();
            mouseScrollDelta = Vector2.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, settable fields here, while in Unity they are read-only properties of
        /// the window.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    /// <summary>
    /// Unity also has Assert and Warning, and numbers these values differently.
    /// </summary>
    public enum LogType { Error, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string message)
        {
            Console.WriteLine(type == LogType.Log ? message : type.ToString().ToUpperInvariant() + ": " + message);
            Application.logMessageReceived?.Invoke(message, "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message == null ? "Null" : message.ToString()); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message.ToString()); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }

        // Nothing is drawn here.
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static LogCallback logMessageReceived;

        public static string dataPath
        {
            // This gives a Data folder under the working directory, while Unity gives the
            // project's Assets folder in the editor or the player's data folder.
            get { return Path.Combine(Directory.GetCurrentDirectory(), "Data"); }
        }

        // There is no page here: the script is logged.
        public static void ExternalEval(string script)
        {
            Debug.Log("ExternalEval: " + script);
        }
    }

    public static class Physics
    {
        // The scene has no colliders, so nothing is hit.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            return false;
        }
    }
}
