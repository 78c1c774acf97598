// Stand-in for the Unity engine: the frame loop, time, input, levels and the log.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Stand-in only: the host calls RunFrame to run one frame of the engine.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> added = new List<Component>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Calls the named message on a script, private ones too, if it has one.
        /// </summary>
        internal static void Send(Component target, string message, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null && method.GetParameters().Length == args.Length)
            {
                method.Invoke(target, args);
            }
        }

        internal static void SendToObject(GameObject target, string message, params object[] args)
        {
            foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
            {
                Send(script, message, args);
            }
        }

        private static bool Running(Behaviour b)
        {
            return b && b.enabled && b.gameObject.activeInHierarchy;
        }

        public static void RunFrame()
        {
            List<Component> starting = new List<Component>(added);
            added.Clear();
            foreach (Component c in starting)
            {
                if (c) Send(c, "Awake");
            }
            foreach (Component c in starting)
            {
                if (c) Send(c, "Start");
            }

            foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (Running(script)) Send(script, "Update");
            }

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && Time.time >= coroutine.resumeAt) coroutine.Step();
            }
            coroutines.RemoveAll(c => c.done);

            foreach (Animator animator in Object.FindObjectsOfType<Animator>())
            {
                if (Running(animator)) animator.Tick();
            }

            foreach (PolygonCollider2D trigger in Object.FindObjectsOfType<PolygonCollider2D>())
            {
                if (trigger.isTrigger && Running(trigger)) trigger.SendTriggerMessages();
            }

            foreach (Camera camera in Object.FindObjectsOfType<Camera>())
            {
                if (!Running(camera)) continue;
                SendToObject(camera.gameObject, "OnPreRender");
                SendToObject(camera.gameObject, "OnPostRender");
            }

            foreach (Object o in destroyQueue)
            {
                Object.DestroyImmediate(o);
            }
            destroyQueue.Clear();

            if (Application.pendingLevel >= 0)
            {
                foreach (GameObject o in objects.ToArray())
                {
                    Object.DestroyImmediate(o);
                }
                Application.loadedLevel = Application.pendingLevel;
                Application.pendingLevel = -1;
                Application.levels[Application.loadedLevel]();
            }

            Input.ClearPresses();
            Time.frameCount++;
        }
    }

    public static class Time
    {
        public static int frameCount;
        /// <summary>
        /// Fixed at 0.02 seconds in this stub, so Time.time is frameCount times 0.02; Unity
        /// measures the real time between frames.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }
        public static float time { get { return frameCount * deltaTime; } }
    }

    /// <summary>
    /// Only these five keys exist in this stub, unlike Unity's full KeyCode list.
    /// </summary>
    public enum KeyCode { Tab, Escape, K, P, R }

    /// <summary>
    /// The host sets axes, presses and the mouse; presses last one frame.
    /// </summary>
    public static class Input
    {
        private static Dictionary<string, float> axes = new Dictionary<string, float>();
        private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static HashSet<int> buttonsDown = new HashSet<int>();

        public static Vector3 mousePosition;

        /// <summary>
        /// Returns the set value at once; Unity's GetAxis eases keyboard axes toward their target
        /// with smoothing.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0;
        }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void PressKey(KeyCode key) { keysDown.Add(key); }
        public static void PressMouseButton(int button) { buttonsDown.Add(button); }

        internal static void ClearPresses()
        {
            keysDown.Clear();
            buttonsDown.Clear();
        }
    }

    public static class Application
    {
        /// <summary>
        /// Stands for the build's scene list: one builder per level.
        /// </summary>
        public static List<Action> levels = new List<Action>();
        public static int loadedLevel;
        public static bool quitRequested;
        internal static int pendingLevel = -1;

        public static int levelCount { get { return levels.Count; } }

        /// <summary>
        /// At the end of the frame every object is destroyed and the level built.
        /// </summary>
        public static void LoadLevel(int index) { pendingLevel = index; }

        public static void Quit() { quitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed in this stub, whereas Unity reports the actual screen or window size.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine(message); }
        /// <summary>
        /// Empty in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
