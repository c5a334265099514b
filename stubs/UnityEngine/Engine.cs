// Stand-in for the Unity engine: time, input set by the host, scene loading and the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale = 1f;
    }

    public enum KeyCode
    {
        R,
        F11,
        Escape
    }

    // Axes, buttons and keys as the host holds them this frame; keys by their KeyCode name.
    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> heldLastFrame = new HashSet<string>();

        /// <summary>
        /// Both calls return the held value at once, unlike Unity, where GetAxis eases
        /// input-manager axes toward the held value over time and only GetAxisRaw jumps.
        /// </summary>
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static bool GetButtonUp(string buttonName) => heldLastFrame.Contains(buttonName) && !held.Contains(buttonName);

        internal static void EndFrame()
        {
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class Application
    {
        public static bool hasQuit;

        public static void Quit()
        {
            hasQuit = true;
        }
    }

    // One call runs one frame of 1/50 s: OnEnable and Start for new behaviours, the fixed steps with
    // physics, Update, then any scene load.
    public static class PlayerLoop
    {
        const float step = 0.02f;
        static float fixedTime;

        public static void Frame()
        {
            Time.unscaledDeltaTime = step;
            // Behaviours get OnEnable and Start only at the start of the next frame, and never
            // Awake, unlike Unity, which calls Awake and OnEnable inside AddComponent.
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "OnEnable");
                Send(b, "Start");
            }
            Time.deltaTime = step;
            for (fixedTime += step * Time.timeScale; fixedTime > step * 0.5f; fixedTime -= step)
            {
                Run("FixedUpdate");
                Physics.Step(step);
            }
            Time.deltaTime = step * Time.timeScale;
            Run("Update");
            Input.EndFrame();
            SceneManager.EndFrame();
        }

        static void Run(string message)
        {
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.started))
            {
                if (b.gameObject.activeInHierarchy) Send(b, message);
            }
        }

        internal static void Send(GameObject target, string message, object argument)
        {
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>()) Send(b, message, argument);
        }

        static void Send(MonoBehaviour b, string message, params object[] arguments)
        {
            MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : arguments, null);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // The host registers a builder for each scene; a load clears the scene and builds the next at the frame's end.
    public static class SceneManager
    {
        public static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static int loadedScene = -1;
        static int nextScene = -1;

        public static void LoadScene(int sceneBuildIndex)
        {
            nextScene = sceneBuildIndex;
        }

        internal static void EndFrame()
        {
            if (nextScene < 0) return;
            objects.Clear();
            loadedScene = nextScene;
            nextScene = -1;
            builders[loadedScene]();
        }
    }
}
