// Stands in for UnityEngine.Events (UnityAction, UnityEvent), and makes the namespaces UnityEngine.UI and
// UnityEngine.EventSystems exist (the game imports them but uses none of their types).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public abstract class UnityEventBase
    {
        List<UnityAction> listeners;
        protected List<UnityAction> Listeners => listeners ??= new List<UnityAction>();
        public void RemoveAllListeners() { listeners?.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { Listeners.Remove(call); }
        public void Invoke() { foreach (UnityAction a in Listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.UI
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.EventSystems
{
    internal static class NamespaceMarker { }
}
