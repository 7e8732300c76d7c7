// Stands in for the Unity engine (GameObject - components, tags, layers, activation, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool asset;   // part of a prefab: no messages, unseen by Find*
        internal bool keep;             // DontDestroyOnLoad

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            asset = Engine.building > 0;
            transform = new Transform();
            Attach(transform, false);
            if (!asset) Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Engine.ActiveChanged(this);
        }

        /// <summary>
        /// An undefined tag is simply unequal here, and the tag setter takes any string, whereas
        /// Unity throws for a tag missing from its tag list.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var c = (Component)New(componentType);
            Attach(c, true);
            return c;
        }

        internal void Attach(Component c, bool notify)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && !asset)
            {
                Engine.behaviours.Add(b);
                if (notify) Engine.Refresh(b);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T found) list.Add(found);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (GameObject go in Tree())
                if (includeInactive || go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T found) return found;
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            foreach (GameObject go in Tree())
                if (includeInactive || go.activeInHierarchy) list.AddRange(go.GetComponents<T>());
            return list.ToArray();
        }

        /// <summary>This object and all below it, depth first.</summary>
        internal List<GameObject> Tree()
        {
            var list = new List<GameObject> { this };
            for (int i = 0; i < list.Count; i++)
                list.InsertRange(i + 1, list[i].transform.children.ConvertAll(t => t.gameObject));
            return list;
        }

        /// <summary>The first active scene object with this name.</summary>
        public static GameObject Find(string name) => Engine.objects.Find(g => !g.destroyed && g.name == name && g.activeInHierarchy);

        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.Find(g => !g.destroyed && g.tag == tag && g.activeInHierarchy);
    }
}
