// Stands in for the Unity engine (Time, Debug, Application, Cursor, the inspector attributes and SceneManager).
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Time
    {
        internal static double now;
        internal static float delta;
        internal static bool inFixed;

        public static float time => (float)now;
        /// <summary>FrameTime in a frame; fixedDeltaTime inside FixedUpdate, as in Unity.</summary>
        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount => Engine.frameCount;
    }

    public class Debug
    {
        public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
    }

    public class Application
    {
        /// <summary>Not in Unity: set by Quit, for the host to read.</summary>
        public static bool hasQuit;
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() { hasQuit = true; }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>LoadScene happens at the start of the next frame (Engine.RunFrame): Single destroys every object
    /// not kept with DontDestroyOnLoad and runs the scene's registered setup; Additive only runs the setup.</summary>
    public class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.loads.Add((sceneName, mode)); }
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
