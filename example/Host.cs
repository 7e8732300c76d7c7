// The example's host: boots a scene on the stand-in engine, runs frames, feeds input and dumps what the game shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Host
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        static bool registered;
        static readonly List<Action> afterFrame = new List<Action>();

        /// <summary>Frames run since the last Boot (Boot's own frame included).</summary>
        public static int Frames { get; private set; }

        /// <summary>Starts afresh: clears the engine and the game's static state, seeds Random, loads the scene, runs one frame.</summary>
        public static void Boot(string scene, int seed = 1)
        {
            RegisterAll();
            Engine.Reset();
            ResetGameStatics();
            afterFrame.Clear();
            Frames = 0;
            UnityEngine.Random.InitState(seed);
            SceneManager.LoadScene(scene);
            Run(1);
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.RunFrame();
                Frames++;
                var due = afterFrame.ToArray();
                afterFrame.Clear();
                foreach (var a in due) a();
            }
        }

        public static void Press(KeyCode key) => Input.SetKey(key, true);
        public static void Release(KeyCode key) => Input.SetKey(key, false);

        /// <summary>Mouse button 0 goes down for the next frame and up for the one after, pointing at nothing, or at a
        /// world point (a tap there: the collider under it gets OnMouseDown, then OnMouseUpAsButton).</summary>
        public static void Click(Vector2? at = null)
        {
            Input.SetPointer(at);
            Input.SetMouseButton(0, true);
            afterFrame.Add(() => Input.SetMouseButton(0, false));
        }

        /// <summary>A controller button held for the next two frames, so that play, which reads the pad before each fixed step,
        /// sees it whatever the frame.</summary>
        public static void Pad(InControl.InputControlType control)
        {
            InControl.InputManager.SetPadButton(control, true);
            afterFrame.Add(() => afterFrame.Add(() => InControl.InputManager.SetPadButton(control, false)));
        }

        /// <summary>Names of the registered scenes (read from the engine's registry, else from Build.Scene).</summary>
        public static IEnumerable<string> KnownScenes()
        {
            RegisterAll();
            var fromEngine = typeof(Engine).GetFields(All).Select(f => f.GetValue(null)).OfType<IDictionary>()
                .SelectMany(d => d.Keys.OfType<string>()).Where(Engine.HasScene);
            return fromEngine.Concat(Scenes.Build.SceneNames).Distinct().OrderBy(n => n, StringComparer.Ordinal);
        }

        /// <summary>Calls once every `public static void Register()` of the classes in namespace Example.Scenes.</summary>
        static void RegisterAll()
        {
            if (registered) return;
            registered = true;
            var groups = typeof(Host).Assembly.GetTypes().Where(t => t.Namespace == "Example.Scenes").OrderBy(t => t.Name, StringComparer.Ordinal);
            foreach (var t in groups)
                t.GetMethod("Register", BindingFlags.Public | BindingFlags.Static, Type.EmptyTypes)?.Invoke(null, null);
        }

        /// <summary>
        /// Puts every mutable static field of the game's types (StateDispatcher's above all) back to its default,
        /// then reruns the type's static initializer, so nothing leaks from one run into the next.
        /// </summary>
        static void ResetGameStatics()
        {
            foreach (var t in typeof(PlayerController).Assembly.GetTypes())
            {
                if (t.IsGenericTypeDefinition || t.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
                var fields = t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
                if (fields.Length == 0) continue;
                foreach (var f in fields)
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                // ConstructorInfo.Invoke does not rerun a type initializer that has run; an IL call does.
                if (t.TypeInitializer == null) continue;
                var rerun = new System.Reflection.Emit.DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
                var il = rerun.GetILGenerator();
                il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
                il.Emit(System.Reflection.Emit.OpCodes.Ret);
                ((Action)rerun.CreateDelegate(typeof(Action)))();
            }
        }

        /// <summary>What the game shows: scene, frame, visible texts, the player and the camera, the HUD, the bodies, the music and the mute.</summary>
        public static string Dump()
        {
            var sb = new StringBuilder();
            sb.Append("== scene ").Append((Try(() => SceneManager.GetActiveScene().name) is string n && n.Length > 0 ? n : "(none)")).Append(", frame ").Append(Engine.frameCount).Append('\n');
            // A panel that the game hides by moving it far below (the pause menu's) is not visible.
            foreach (var t in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>().Where(t => t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text) && t.transform.position.y > -1000f)
                         .OrderBy(t => t.gameObject.name, StringComparer.Ordinal))
                sb.Append("text ").Append(t.gameObject.name).Append(": ").Append(t.text.Replace("\n", "\\n")).Append('\n');

            var pc = UnityEngine.Object.FindObjectOfType<PlayerController>();
            if (pc != null)
            {
                sb.Append("player ").Append(Pos(pc.transform.position));
                var attrs = Try(() => pc.attributeProvider);
                if (attrs != null)
                {
                    Part(sb, "hp", () => F(attrs.hp));
                    Part(sb, "lives", () => F(attrs.GetRuntimeValue(AttributeProvider.LIVES)));
                    Part(sb, "cash", () => F(attrs.GetRuntimeValue(AttributeProvider.CASH)));
                    Part(sb, "gems", () => F(attrs.Gems));
                }
                Part(sb, "item", () => StateDispatcher.usableItemProvider.HasItem() ? StateDispatcher.usableItemProvider.ActiveItem() : "none");
                Part(sb, "state", () => Get(Get(pc, "playerStateMachine"), "currentState")?.GetType().Name);
                Part(sb, "clip", () => pc.tkSpriteAnimator.CurrentClip?.name);
                sb.Append('\n');
                if (Try(() => pc.playCamera) is tk2dCamera cam) sb.Append("camera ").Append(Pos(cam.transform.position)).Append('\n');
            }

            // The HUD as UIAdapter keeps it: hp chunks filled of shown, jump charges shown, the gem bar's fill, the item icon.
            var ui = Try(() => StateDispatcher.uiAdapter);
            if (ui != null && ui.gameObject.activeInHierarchy)
            {
                var chunks = ui.lifeChunksInOrder.Where(c => c.gameObject.activeSelf).ToList();
                sb.Append("hud hp ").Append(chunks.Count(c => c.lifeRed.spriteName == "HpPiece")).Append('/').Append(chunks.Count)
                    .Append(" charges ").Append(ui.jumpChargesObjects.Count(o => o.activeSelf))
                    .Append(" gems ").Append(F(ui.gemCountSprite.transform.localScale.y))
                    .Append(" item ").Append(ui.itemIcon.gameObject.activeSelf ? ui.itemIcon.spriteName : "none").Append('\n');
            }

            foreach (var b in UnityEngine.Object.FindObjectsOfType<ArcadeBody>().Where(b => b.gameObject.activeInHierarchy))
                sb.Append("body ").Append(b.gameObject.name).Append(' ').Append(Pos(b.transform.position)).Append(" life ").Append(F(b.life)).Append('\n');

            var audio = Try(() => StateDispatcher.audioManager);
            if (audio != null && audio.music.isPlaying && audio.music.clip != null) sb.Append("music ").Append(audio.music.clip.name).Append('\n');
            if (audio != null && audio.music.mute) sb.Append("sound muted\n");
            return sb.ToString();
        }

        static void Part(StringBuilder sb, string label, Func<string> value)
        {
            var v = Try(value);
            if (!string.IsNullOrEmpty(v)) sb.Append(' ').Append(label).Append(' ').Append(v);
        }

        static T Try<T>(Func<T> f) where T : class
        {
            try { var v = f(); return v is UnityEngine.Object o && o == null ? null : v; }
            catch (Exception) { return null; }
        }

        /// <summary>Reads the named field or property (any visibility, base types too); null when none or on error.</summary>
        static object Get(object o, string name)
        {
            for (var t = o?.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, All | BindingFlags.DeclaredOnly);
                var p = f == null ? t.GetProperty(name, All | BindingFlags.DeclaredOnly) : null;
                if (f == null && p == null) continue;
                try { return f != null ? f.GetValue(o) : p.GetValue(o); } catch (Exception) { return null; }
            }
            return null;
        }

        static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
        static string Pos(Vector3 p) => "(" + F(p.x) + ", " + F(p.y) + ")";
    }
}
