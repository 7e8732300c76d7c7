// Stands in for the Unity engine (UnityEngine.Object - Unity's null, Instantiate's cloning, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates UnityEngine.Object: a destroyed object compares equal to null, Destroy queues the
    /// object in Engine.doomed, the Find methods scan Engine.objects for active scene objects, and
    /// Instantiate builds a copy of the hierarchy with CloneTree, then copies serialized fields
    /// with CopyFields and CloneValue, turning references into the cloned hierarchy into references
    /// to the copies.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        // Unity's null: a destroyed object equals null.
        public static bool operator ==(Object x, Object y)
        {
            if (x is null) return y is null || y.destroyed;
            if (y is null) return x.destroyed;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => exists != null;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, position, rotation);

        /// <summary>Destroys the object at the end of the frame: OnDisable and OnDestroy, then it equals null.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go is { asset: true } && Engine.building == 0) { Debug.Log("Destroying assets is not permitted to avoid data loss."); return; }
            if (!Engine.doomed.Contains(obj)) Engine.doomed.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity accepts only root GameObjects or components on them here and warns otherwise;
            // this stub instead keeps the root of whatever hierarchy the target is in.
            if (go is not null) go.transform.root.gameObject.keep = true;
        }

        /// <summary>The first component (or GameObject) of type T on an active scene object; prefabs are not searched.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            var found = new List<T>(1);
            Scan(found, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            Scan(found, false);
            return found.ToArray();
        }

        static void Scan<T>(List<T> found, bool firstOnly) where T : Object
        {
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (Component c in go.components)
                    if (c is T t) found.Add(t);
                if (firstOnly && found.Count > 0) return;
            }
        }

        // ---- Instantiate: clones the whole hierarchy, copying serialized fields as Unity does ----

        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                var copy = (Object)New(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var made = new List<GameObject>();
            GameObject root = CloneTree(src, map, made);
            root.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component && pair.Key is not Transform) CopyFields(pair.Key, pair.Value, map, 0);
            Transform t = root.transform;
            if (parent is not null) { t.parentT = parent; parent.children.Add(t); }
            else { t.localPosition = src.transform.position; t.localRotation = src.transform.rotation; }
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation; }
            foreach (GameObject go in made)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour b) Engine.Refresh(b);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> made)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelf = src.activeSelf;
            made.Add(go);
            map[src] = go;
            map[src.transform] = go.transform;
            Transform t = go.transform, from = src.transform;
            t.localPosition = from.localPosition; t.localRotation = from.localRotation; t.localScale = from.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)New(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).on = b.on;
                go.Attach(copy, false);
                map[c] = copy;
            }
            foreach (Transform child in from.children)
            {
                Transform childCopy = CloneTree(child.gameObject, map, made).transform;
                childCopy.parentT = t;
                t.children.Add(childCopy);
            }
            return go;
        }

        static readonly HashSet<Type> engineTypes = new HashSet<Type>
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject), typeof(ScriptableObject) };
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Unity's serialized fields: public or [SerializeField], not [NonSerialized]/readonly, of a serializable
        /// type. Fields that the stand-ins declare (Stubs assembly) are all copied, private ones too, delegates aside.</summary>
        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !engineTypes.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            // Unity serializes neither multidimensional arrays nor arrays or lists nested in one
            // another, such as List<int[]>; here they pass whenever their element type does, so
            // Instantiate copies fields that Unity would not.
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
        }

        /// <summary>A new instance as Unity makes one: by the parameterless constructor when there is one.</summary>
        internal static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        static bool Plain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType && t.Assembly == typeof(Object).Assembly;

        /// <summary>References into the cloned hierarchy point at the clone; others stay; the rest is deep-copied.</summary>
        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v is null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = v.GetType();
            if (Plain(t)) return v;
            if (v is Array a)
            {
                if (a.Rank > 1 || Plain(t.GetElementType())) return a.Clone();
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CloneValue(item, map, depth));
                return copy;
            }
            if (depth >= 10) return t.IsValueType ? v : null;
            object made = t.IsValueType ? v : New(t);
            CopyFields(v, made, map, depth + 1);
            return made;
        }
    }
}
