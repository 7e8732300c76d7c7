// Stand-in for InControl: action sets bound to keyboard keys (the stand-in UnityEngine.Input) and pad buttons the host presses; refreshed once a frame, or before each fixed step when the manager's useFixedUpdate is set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
    /// <summary>Keyboard keys; each maps to the UnityEngine.KeyCode of the same name.</summary>
    public enum Key
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Space, Return, Escape, Backspace, Tab, UpArrow, DownArrow, LeftArrow, RightArrow
    }
    public enum InputControlType { None, DPadUp, DPadDown, DPadLeft, DPadRight, Action1, Action2, Action3, Action4, Start, Back, Select, Pause }
    public enum BindingSourceRejectionType { None, DuplicateBindingOnAction, DuplicateBindingOnActionSet }

    public static class InputManager
    {
        static readonly HashSet<InputControlType> padDown = new HashSet<InputControlType>();
        static readonly List<WeakReference<PlayerActionSet>> sets = new List<WeakReference<PlayerActionSet>>();

        static InputManager()
        {
            // In InControl the manager component's own Update or FixedUpdate drives the refresh;
            // here the refresh hangs on engine events instead, so it runs even when no manager is
            // in the scene, and useFixedUpdate then counts as false.
            Engine.EarlyUpdate += () => { if (!InFixedStep) Update(); };
            Engine.EarlyFixedUpdate += () => { if (InFixedStep) Update(); };
            Engine.Resetting += padDown.Clear;
        }

        /// <summary>As InControl's manager does: with useFixedUpdate set, actions refresh before each fixed step instead of each frame.</summary>
        static bool InFixedStep => manager != null && manager.useFixedUpdate;

        /// <summary>The scene's manager, the last one enabled.</summary>
        internal static InControlManager manager;

        /// <summary>Host hook: presses or releases a controller button; actions see it from the next refresh.</summary>
        public static void SetPadButton(InputControlType control, bool down)
        {
            if (down) padDown.Add(control); else padDown.Remove(control);
        }

        internal static bool IsPadDown(InputControlType control) => padDown.Contains(control);
        internal static void Register(PlayerActionSet set) => sets.Add(new WeakReference<PlayerActionSet>(set));

        static void Update()
        {
            sets.RemoveAll(w => !w.TryGetTarget(out _));
            foreach (var w in sets.ToArray())
                if (w.TryGetTarget(out PlayerActionSet set)) set.Update();
        }
    }

    public class OneAxisInputControl
    {
        public float StateThreshold { get; set; }
        public float Value { get; private set; }
        public float LastValue { get; private set; }
        public bool State { get; private set; }
        public bool LastState { get; private set; }
        public bool IsPressed => State;
        public bool WasPressed => State && !LastState;
        public bool WasReleased => !State && LastState;

        internal void Commit(float value)
        {
            LastValue = Value; LastState = State;
            Value = value;
            State = Math.Abs(value) > StateThreshold;
        }

        public static implicit operator bool(OneAxisInputControl c) => c.State;
        public static implicit operator float(OneAxisInputControl c) => c.Value;
    }

    public class PlayerAction : OneAxisInputControl
    {
        readonly List<BindingSource> bindings = new List<BindingSource>();
        public string Name { get; }
        public PlayerActionSet Owner { get; }
        public IReadOnlyList<BindingSource> Bindings => bindings;

        public PlayerAction(string name, PlayerActionSet owner) { Name = name; Owner = owner; }

        public void AddDefaultBinding(params Key[] keys) => AddDefaultBinding(new KeyBindingSource(keys));
        public void AddDefaultBinding(InputControlType control) => AddDefaultBinding(new DeviceBindingSource(control));
        public void AddDefaultBinding(BindingSource binding) { if (!bindings.Contains(binding)) bindings.Add(binding); }

        /// <summary>Listening for new bindings is not rebuilt, so there is nothing to stop.</summary>
        public void StopListeningForBinding() { }

        internal void Update() => Commit(bindings.Count == 0 ? 0f : bindings.Max(b => b.GetValue()));
    }

    public class TwoAxisInputControl
    {
        float threshold;
        public OneAxisInputControl Left { get; } = new OneAxisInputControl();
        public OneAxisInputControl Right { get; } = new OneAxisInputControl();
        public OneAxisInputControl Up { get; } = new OneAxisInputControl();
        public OneAxisInputControl Down { get; } = new OneAxisInputControl();
        /// <summary>When false, the vector is clamped to length 1 (diagonals are normalized).</summary>
        public bool Raw { get; set; }
        public float X { get; private set; }
        public float Y { get; private set; }
        public Vector2 Value => new Vector2(X, Y);
        public bool State { get; private set; }
        public bool LastState { get; private set; }
        public bool IsPressed => State;
        public bool WasPressed => State && !LastState;
        public bool WasReleased => !State && LastState;

        public float StateThreshold
        {
            get => threshold;
            set { threshold = value; Left.StateThreshold = Right.StateThreshold = Up.StateThreshold = Down.StateThreshold = value; }
        }

        internal void Commit(float x, float y)
        {
            float len = (float)Math.Sqrt(x * x + y * y);
            if (!Raw && len > 1f) { x /= len; y /= len; }
            X = x; Y = y;
            Left.Commit(Math.Max(0f, -x)); Right.Commit(Math.Max(0f, x));
            Down.Commit(Math.Max(0f, -y)); Up.Commit(Math.Max(0f, y));
            LastState = State;
            State = Math.Abs(x) > threshold || Math.Abs(y) > threshold;
        }
    }

    public class PlayerTwoAxisAction : TwoAxisInputControl
    {
        readonly PlayerAction negX, posX, negY, posY;
        internal PlayerTwoAxisAction(PlayerAction negX, PlayerAction posX, PlayerAction negY, PlayerAction posY)
        {
            this.negX = negX; this.posX = posX; this.negY = negY; this.posY = posY;
        }
        internal void Update() => Commit(posX.Value - negX.Value, posY.Value - negY.Value);
    }

    public abstract class PlayerActionSet
    {
        readonly List<PlayerAction> actions = new List<PlayerAction>();
        readonly List<PlayerTwoAxisAction> twoAxisActions = new List<PlayerTwoAxisAction>();
        public IReadOnlyList<PlayerAction> Actions => actions;
        public BindingListenOptions ListenOptions { get; set; } = new BindingListenOptions();
        public bool Enabled { get; set; } = true;

        protected PlayerActionSet() { InputManager.Register(this); }

        public PlayerAction CreatePlayerAction(string name)
        {
            var a = new PlayerAction(name, this);
            actions.Add(a);
            return a;
        }

        public PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction,
            PlayerAction negativeYAction, PlayerAction positiveYAction)
        {
            var a = new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
            twoAxisActions.Add(a);
            return a;
        }

        /// <summary>Works the actions out for this frame (all released while the set is disabled).</summary>
        internal void Update()
        {
            foreach (PlayerAction a in actions) { if (Enabled) a.Update(); else a.Commit(0f); }
            foreach (PlayerTwoAxisAction a in twoAxisActions) a.Update();
        }
    }

    public class BindingListenOptions
    {
        public bool IncludeUnknownControllers;
        public uint MaxAllowedBindings;
        public Func<PlayerAction, BindingSource, bool> OnBindingFound;
        public Action<PlayerAction, BindingSource> OnBindingAdded;
        public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
    }

    public abstract class BindingSource : IEquatable<BindingSource>
    {
        public abstract string Name { get; }
        public abstract string DeviceName { get; }
        internal abstract float GetValue();

        public bool Equals(BindingSource other) => other is not null && GetType() == other.GetType() && Name == other.Name;
        public override bool Equals(object obj) => Equals(obj as BindingSource);
        public override int GetHashCode() => HashCode.Combine(GetType(), Name);
        public static bool operator ==(BindingSource a, BindingSource b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(BindingSource a, BindingSource b) => !(a == b);
    }

    /// <summary>A key or key combination: its value is 1 while all its keys are held.</summary>
    public class KeyBindingSource : BindingSource
    {
        readonly Key[] keys;
        public KeyBindingSource(params Key[] keys) { this.keys = keys; }
        public override string Name => string.Join(" + ", keys);
        public override string DeviceName => "Keyboard";
        internal override float GetValue() => keys.Length > 0 && keys.All(k => Input.GetKey(ToKeyCode(k))) ? 1f : 0f;

        static KeyCode ToKeyCode(Key k) => Enum.TryParse(k.ToString(), out KeyCode code) ? code : KeyCode.None;
    }

    /// <summary>A controller button: its value is 1 while the host holds it down.</summary>
    public class DeviceBindingSource : BindingSource
    {
        public InputControlType Control { get; }
        public DeviceBindingSource(InputControlType control) { Control = control; }
        public override string Name => Control.ToString();
        public override string DeviceName => "Controller";
        internal override float GetValue() => InputManager.IsPadDown(Control) ? 1f : 0f;
    }

    /// <summary>
    /// Empty in this stub: it adds none of the single-instance handling that InControl's base class
    /// gives its managers.
    /// </summary>
    public abstract class SingletonMonoBehavior<TComponent, TParentComponent> : MonoBehaviour
        where TComponent : MonoBehaviour where TParentComponent : MonoBehaviour { }

    /// <summary>The manager object: useFixedUpdate picks when InputManager refreshes the actions.</summary>
    public class InControlManager : SingletonMonoBehavior<InControlManager, MonoBehaviour>
    {
        public bool useFixedUpdate;

        void OnEnable() { InputManager.manager = this; }
    }

    /// <summary>On-screen touch controls: not rebuilt, only the switch is kept.</summary>
    public class TouchManager : SingletonMonoBehavior<TouchManager, InControlManager>
    {
        public bool controlsEnabled { get; set; } = true;
    }
}
