// Stand-in for Unity 4's UnityEngine, not the engine: the running of scenes and frames, with the input,
// time and screen that the host sets. Engine is the stand-in's own class, for the host that drives it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<string> buttons = new HashSet<string>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Vector2? click;
        internal static string nextScene, scene;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static bool HasQuit { get; internal set; }

        // A scene's objects are made in code by build when the scene is loaded.
        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        // Takes root and its children out of the scene, so they serve only as a prefab.
        public static void Prefab(GameObject root)
        {
            foreach (GameObject o in Component.Tree(root))
            {
                objects.Remove(o);
            }
        }

        // For the next frame only. A click is in GUI coordinates, from the top left.
        public static void Press(string button) { buttons.Add(button); }
        public static void SetAxis(string axis, float value) { axes[axis] = value; }
        public static void Click(Vector2 position) { click = position; }

        // One frame: Start for each new behaviour, then Update and OnGUI, then the destroys and the level load.
        public static void Step()
        {
            for (List<Component> fresh; (fresh = Live().Where(c => !c.started).ToList()).Count > 0;)
            {
                foreach (Component c in fresh)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            }
            foreach (string method in new[] { "Update", "OnGUI" })
            {
                foreach (Component c in Live().ToList())
                {
                    Call(c, method);
                }
            }
            foreach (GameObject o in objects.Where(o => o.destroyed).ToList())
            {
                o.transform.parent = null;
                objects.Remove(o);
            }
            buttons.Clear();
            axes.Clear();
            click = null;
            if (nextScene != null)
            {
                objects.RemoveAll(o => !o.kept);
                scene = nextScene;
                nextScene = null;
                scenes[scene]();
            }
        }

        static IEnumerable<Component> Live()
        {
            return objects.Where(o => !o.destroyed).SelectMany(o => o.components);
        }

        // The most derived method of that name, whatever its access; an exception is logged, as the engine does.
        static void Call(Component c, string name)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    try
                    {
                        method.Invoke(c, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                    return;
                }
            }
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get { return Engine.scene; } }

        // The level is built at the end of this frame.
        public static void LoadLevel(string name) { Engine.nextScene = name; }

        public static void Quit() { Engine.HasQuit = true; }
    }

    public static class Input
    {
        public static bool anyKeyDown { get { return Engine.buttons.Count > 0; } }

        public static bool GetButton(string buttonName) { return Engine.buttons.Contains(buttonName); }

        public static bool GetButtonDown(string buttonName) { return Engine.buttons.Contains(buttonName); }

        public static float GetAxisRaw(string axisName)
        {
            float value;
            return Engine.axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return 0.02f; } }
    }

    public static class Screen
    {
        static Screen()
        {
            width = 800;
            height = 600;
        }

        public static int width { get; set; }
        public static int height { get; set; }
        public static bool showCursor { get; set; }
    }
}
