// Stand-in for the Unity engine: its object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour), Unity's null, Instantiate that clones a hierarchy and deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            // Anything that is neither a GameObject nor a Component, such as a ScriptableObject,
            // fails this cast in the stub with an InvalidCastException, while Unity's Instantiate
            // clones such objects too.
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = Cloner.Clone(source, parent);
            return (T)map[original];
        }

        /// <summary>Marks the object for destruction at the end of the frame; null does nothing.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (!EngineLoop.pendingDestroy.Contains(obj)) EngineLoop.pendingDestroy.Add(obj);
        }
        /// <summary>
        /// Empty in this stub: the target is not marked or moved anywhere, whereas Unity keeps it
        /// alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.world.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyNow(c);
                go.destroyed = true;
                go.transform.SetParentRaw(null);
                GameObject.world.Remove(go);
            }
            else if (obj is Component c)
            {
                // A Transform destroyed on its own is kept here without any message, whereas Unity
                // refuses and logs an error.
                if (c is Transform && !c.gameObject.destroyed) return;
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                // Only OnDestroy is sent; unlike Unity, an enabled behaviour on an active object
                // gets no OnDisable before it.
                if (c is MonoBehaviour mb && mb.awoken) Messages.Call(mb, "OnDestroy");
            }
            else obj.destroyed = true;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type[] types;
        public RequireComponent(params Type[] types) { this.types = types; }
    }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        /// <summary>Every object of the scene, in creation order; prefab templates are not in it.</summary>
        internal static readonly List<GameObject> world = new List<GameObject>();
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool inWorld;
        [NonSerialized] bool active = true;
        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; internal set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, !Resources.building)
        {
            AttachTransform(new Transform());
        }
        internal GameObject(string name, bool inWorld)
        {
            this.name = name;
            this.inWorld = inWorld;
            if (inWorld) world.Add(this);
        }
        internal void AttachTransform(Transform t)
        {
            t.gameObject = this;
            components.Insert(0, t);
            transform = t;
        }

        public bool activeSelf => active;
        internal bool ActiveChain => active && (transform.parent == null || transform.parent.gameObject.ActiveChain);
        public bool activeInHierarchy => inWorld && !destroyed && ActiveChain;

        /// <summary>
        /// Turning an object off sends no OnDisable to its behaviours in this stub, unlike Unity;
        /// only turning it on runs Awake and OnEnable through Lifecycle.Activate.
        /// </summary>
        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Lifecycle.Activate(this);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect<T>(this, typeof(T), includeInactive, found.Add);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, Type type, bool includeInactive, Action<T> add)
        {
            if (!includeInactive && !go.activeSelf) return;
            foreach (var c in go.components) if (type.IsInstanceOfType(c)) add((T)(object)c);
            foreach (var child in go.transform.children) Collect(child.gameObject, type, includeInactive, add);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in req.types)
                    if (GetComponent(t) == null) AddComponent(t);
            Component c;
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (transform is RectTransform || type == typeof(Transform)) return transform;
                c = transform.ReplaceWithRect();
            }
            else
            {
                c = (Component)Activator.CreateInstance(type, true);
                c.gameObject = this;
                components.Add(c);
            }
            if (activeInHierarchy && c is MonoBehaviour mb) Lifecycle.Awaken(mb);
            return c;
        }

        /// <summary>
        /// A tag that no object uses just gives an empty array here, with no check against defined
        /// tags; Unity throws a UnityException for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => world.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        /// <summary>By name, or by a path of names ending at the object ("Parent/Child").</summary>
        public static GameObject Find(string name) => world.FirstOrDefault(g => g.activeInHierarchy && PathEndsWith(g.transform, name));
        static bool PathEndsWith(Transform t, string path)
        {
            int cut = path.LastIndexOf('/');
            if (t.name != path.Substring(cut + 1)) return false;
            return cut < 0 || (t.parent != null && PathEndsWith(t.parent, path.Substring(0, cut)));
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
                received |= Messages.Call(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (value == m_Enabled) return;
                m_Enabled = value;
                // Only enabling sends a message; setting enabled to false calls no OnDisable here,
                // unlike Unity.
                if (value && this is MonoBehaviour mb && mb.awoken && go.activeInHierarchy) Messages.Call(mb, "OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
    }

    /// <summary>Awake/OnEnable as Unity calls them when an object becomes active.</summary>
    static class Lifecycle
    {
        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Messages.Call(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnEnable");
        }
        internal static void Activate(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!mb.awoken) Awaken(mb);
                else if (mb.enabled) Messages.Call(mb, "OnEnable");
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }
    }

    /// <summary>Calls a message method by name, private ones too, as Unity does.</summary>
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                return cache[(type, name)] = m;
            }
        }
        internal static bool Call(MonoBehaviour target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return false;
            try
            {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }
    }

    /// <summary>Instantiate: clones a hierarchy, with references inside it pointing at the clones.</summary>
    static class Cloner
    {
        internal static Dictionary<Object, Object> Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from) CopyFields(from, pair.Value, map);
            copy.transform.SetParentRaw(parent);
            if (copy.activeInHierarchy) Lifecycle.Activate(copy);
            return map;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, true) { layer = source.layer, tag = source.tag };
            map[source] = copy;
            foreach (var c in source.components)
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                if (n is Transform t) copy.AttachTransform(t); else copy.components.Add(n);
                map[c] = n;
            }
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParentRaw(copy.transform);
            if (!source.activeSelf) copy.SetActive(false);
            return copy;
        }

        static readonly Assembly engine = typeof(Object).Assembly;
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (t.Assembly != engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (TryCopy(f.GetValue(from), f.FieldType, map, out var value)) f.SetValue(to, value);
                }
        }

        /// <summary>Copies what Unity serializes: values, strings, object references and lists.</summary>
        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null || type.IsValueType || type == typeof(string)) return true;
            if (value is Object o) { copy = map.TryGetValue(o, out var mapped) ? mapped : o; return true; }
            if (type.IsArray)
            {
                var src = (Array)value;
                var arr = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) { TryCopy(src.GetValue(i), type.GetElementType(), map, out var e); arr.SetValue(e, i); }
                copy = arr;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) { TryCopy(item, type.GetGenericArguments()[0], map, out var e); list.Add(e); }
                copy = list;
                return true;
            }
            // Other reference types, such as plain [Serializable] classes, are not copied: the
            // clone keeps whatever its own field initializer set, while Unity gives the clone a
            // deep copy of such fields.
            return false;
        }
    }
}
