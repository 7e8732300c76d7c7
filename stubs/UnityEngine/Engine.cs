// Stands in for the Unity engine (the player loop). Not in Unity: the host drives it through this class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host's handle on the stand-in engine: scenes, prefabs and the frame loop.</summary>
    public static class Engine
    {
        /// <summary>
        /// Every frame lasts exactly this long here, and the fixed-step loop in RunFrame counts on
        /// it, whereas a Unity frame's length follows real elapsed time.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        /// <summary>Frames run so far.</summary>
        public static int frameCount;
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static event Action EarlyUpdate, EarlyFixedUpdate, AfterUpdate, Resetting;

        internal enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnMouseDown, OnMouseUpAsButton }
        static readonly string[] msgNames = Enum.GetNames(typeof(Msg));
        static readonly Dictionary<Type, MethodInfo[]> msgCache = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly List<GameObject> objects = new List<GameObject>();          // scene objects, creation order
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();  // scene scripts, creation order
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly List<(string name, LoadSceneMode mode)> loads = new List<(string, LoadSceneMode)>();
        internal static string activeScene = "";
        internal static int building;        // > 0 while a prefab is built: new objects are assets
        static bool loading;                 // while a scene's setup runs, Awake/OnEnable wait for its end
        static double fixedTime;

        public static void RegisterScene(string name, Action setup) { scenes[name] = setup; }
        public static bool HasScene(string name) => scenes.ContainsKey(name);

        /// <summary>Builds a prefab (an asset: no messages, unseen by Find*) and registers it for Resources.Load.</summary>
        public static GameObject Prefab(string path, Action<GameObject> build)
        {
            building++;
            try
            {
                var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                build?.Invoke(root);
                return prefabs[path] = root;
            }
            finally { building--; }
        }

        /// <summary>One frame of <see cref="FrameTime"/> seconds, in Unity's order.</summary>
        public static void RunFrame()
        {
            frameCount++;
            ApplyLoads();
            Time.delta = FrameTime;
            Time.now += FrameTime;
            Input.Latch();
            Raise(EarlyUpdate);
            StartPending();
            fixedTime += FrameTime;
            Time.inFixed = true;
            for (; fixedTime >= Time.fixedDeltaTime - 1e-6; fixedTime -= Time.fixedDeltaTime) { Raise(EarlyFixedUpdate); Broadcast(Msg.FixedUpdate); }
            Time.inFixed = false;
            StartPending();
            SendMouseEvents();
            Broadcast(Msg.Update);
            ResumeRoutines(false);
            Raise(AfterUpdate);
            Broadcast(Msg.LateUpdate);
            ResumeRoutines(true);
            ApplyDestroys();
        }

        /// <summary>For tests: destroys every object, forgets pending work, Time, Input and frameCount.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent is null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); routines.Clear(); doomed.Clear(); loads.Clear();
            frameCount = 0; fixedTime = 0; activeScene = ""; loading = false; mouseDownOn = null;
            Time.now = 0; Time.delta = 0; Time.fixedDeltaTime = 0.02f;
            Input.Clear();
            Application.hasQuit = false;
            PlayerPrefs.Forget();
            Resources.cache.Clear();
            Raise(Resetting);
        }

        static void ApplyLoads()
        {
            var pending = loads.ToArray();
            loads.Clear();
            foreach (var (name, mode) in pending)
            {
                if (!scenes.TryGetValue(name, out Action setup)) { Debug.Log("Scene '" + name + "' couldn't be loaded: no such scene is registered."); continue; }
                if (mode == LoadSceneMode.Single)
                {
                    foreach (GameObject go in objects.ToArray())
                        if (go.transform.parent is null && !go.keep) DestroyNow(go);
                    Compact();
                    activeScene = name;
                }
                int first = behaviours.Count;
                loading = true;
                try { setup?.Invoke(); }
                catch (Exception e) { LogException(e); }
                finally { loading = false; }
                for (int i = first; i < behaviours.Count; i++) Refresh(behaviours[i]);
            }
        }

        static void StartPending()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.live && !b.started) { b.started = true; Send(b, Msg.Start); }
            }
        }

        static void Broadcast(Msg m)
        {
            for (int i = 0, n = behaviours.Count; i < n && i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.live && b.started) Send(b, m);
            }
        }

        static GameObject mouseDownOn;

        /// <summary>As Unity does before Update: OnMouseDown to the collider's object under the pointer when mouse button 0
        /// goes down, OnMouseUpAsButton when it comes up over that same object.</summary>
        static void SendMouseEvents()
        {
            if (Input.GetMouseButtonDown(0)) { mouseDownOn = Physics2D.UnderPointer()?.gameObject; Mouse(mouseDownOn, Msg.OnMouseDown); }
            else if (Input.GetMouseButtonUp(0))
            {
                if (mouseDownOn != null && Physics2D.UnderPointer()?.gameObject == mouseDownOn) Mouse(mouseDownOn, Msg.OnMouseUpAsButton);
                mouseDownOn = null;
            }
        }

        static void Mouse(GameObject go, Msg m)
        {
            if (go != null) foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour b && b.live) Send(b, m);
        }

        static void ResumeRoutines(bool endOfFrame)
        {
            for (int i = 0, n = routines.Count; i < n && i < routines.Count; i++)
                if (routines[i].Ready(endOfFrame)) routines[i].Step();
        }

        static void ApplyDestroys()
        {
            while (doomed.Count > 0)
            {
                var now = doomed.ToArray();
                doomed.Clear();
                foreach (Object o in now) DestroyNow(o);
            }
            Compact();
        }

        static void Compact()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            routines.RemoveAll(c => c.done);
        }

        static void Raise(Action ev)
        {
            if (ev == null) return;
            foreach (Action a in ev.GetInvocationList())
                try { a(); } catch (Exception e) { LogException(e); }
        }

        /// <summary>Sends Awake, OnEnable or OnDisable as the script's state now asks.</summary>
        internal static void Refresh(MonoBehaviour b)
        {
            GameObject go = b.gameObject;
            if (loading || b.dying || b.destroyed || go is null || go.asset) return;
            if (!b.awoken && go.activeInHierarchy) { b.awoken = true; Send(b, Msg.Awake); }
            bool on = b.awoken && !b.dying && !b.destroyed && b.enabled && go.activeInHierarchy;
            if (on != b.live) { b.live = on; Send(b, on ? Msg.OnEnable : Msg.OnDisable); }
        }

        /// <summary>After a GameObject's activeInHierarchy may have changed: messages for it and its children.</summary>
        internal static void ActiveChanged(GameObject root)
        {
            foreach (GameObject go in root.Tree())
            {
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour b) { if (!active) b.StopAllCoroutines(); Refresh(b); }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject root)
            {
                var tree = root.Tree();
                foreach (GameObject go in tree)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour b) Kill(b);
                foreach (GameObject go in tree)
                {
                    go.destroyed = true;
                    foreach (Component c in go.components) c.destroyed = true;
                }
                root.transform.parent?.children.Remove(root.transform);
            }
            else if (o is Transform) Debug.Log("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour b) Kill(b);
                c.destroyed = true;
                c.gameObject?.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Kill(MonoBehaviour b)
        {
            if (b.dying) return;
            b.dying = true;
            b.StopAllCoroutines();
            if (b.live) { b.live = false; Send(b, Msg.OnDisable); }
            if (b.awoken) Send(b, Msg.OnDestroy);
        }

        /// <summary>Calls a message found by name (public or not, declared on the script or a base script).</summary>
        internal static void Send(MonoBehaviour b, Msg m)
        {
            MethodInfo method = (b.messages ??= Messages(b.GetType()))[(int)m];
            if (method == null) return;
            try
            {
                // Any message whose method returns an IEnumerator is started as a coroutine here;
                // Unity lets Start be a coroutine but not Awake or Update.
                object r = method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (r is System.Collections.IEnumerator e) b.StartCoroutine(e);
            }
            catch (Exception e) { LogException(e); }
        }

        static MethodInfo[] Messages(Type type)
        {
            if (msgCache.TryGetValue(type, out MethodInfo[] found)) return found;
            found = new MethodInfo[msgNames.Length];
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (int i = 0; i < found.Length; i++)
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found[i] == null; t = t.BaseType)
                    found[i] = t.GetMethod(msgNames[i], all, null, Type.EmptyTypes, null);
            return msgCache[type] = found;
        }

        /// <summary>Prints an exception thrown by a script as Unity's console would, and lets the frame go on.</summary>
        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            // Only the first line of the stack trace is kept, whereas Unity's console shows the
            // whole trace.
            string top = e.StackTrace?.Split('\n')[0].Trim();
            Debug.Log(e.GetType().Name + ": " + e.Message + (top != null ? "\n" + top : ""));
        }
    }
}
