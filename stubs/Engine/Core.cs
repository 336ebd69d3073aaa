// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name;
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        // Like the engine: a destroyed object compares equal to null and converts to false.
        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// The engine's instance IDs are unique among live objects; this one is the runtime's
        /// identity hash, which two objects may share.
        /// </summary>
        public int GetInstanceID() { return GetHashCode(); }
        public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }

        // Destroyed at the end of the frame (or t seconds of game time later).
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Frame.ScheduleDestroy(obj, t);
        }

        // Marks the root of the object's hierarchy, which a single-mode scene load then leaves alone.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in Frame.FindObjects(typeof(T))) return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in Frame.FindObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, position, rotation);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return ReferenceEquals(gameObject, null) ? base.name : gameObject.name; }
            set { if (ReferenceEquals(gameObject, null)) base.name = value; else gameObject.name = value; }
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                var mb = this as MonoBehaviour;
                if (mb != null && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value) Lifecycle.Enable(mb);
                    else Lifecycle.Disable(mb);
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnabledState;   // OnEnable delivered and OnDisable not yet

        // Runs the routine's first step now, the rest on the frame loop.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Frame.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { Frame.StopCoroutine(this, routine); }

        // Calls the method of that name after time seconds of game time.
        public void Invoke(string methodName, float time) { Frame.AddInvoke(this, methodName, time); }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Construction with new is accepted silently here; the engine logs a warning that
        /// ScriptableObjects must be made with ScriptableObject.CreateInstance.
        /// </summary>
        public ScriptableObject() { Frame.RegisterScriptable(this); }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_DontDestroyOnLoad;
        internal string m_Scene;
        private Transform m_Transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            m_Transform.gameObject = this;
            m_Components.Add(m_Transform);
            m_Scene = SceneManager.creationScene;
            Frame.RegisterGameObject(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here; the engine throws a UnityException when a tag that is not
        /// defined in the project is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (var t = m_Transform; t != null; t = t.parentInternal)
                {
                    var go = t.gameObject;
                    if (!go.m_ActiveSelf || go.m_IsAsset) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            bool after = activeInHierarchy;
            if (before != after) Lifecycle.HierarchyActiveChanged(this, after);
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
                if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (var go in Hierarchy())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components)
                    if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; t != null; t = t.parentInternal)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Awake runs at once (when the object is active), then OnEnable.
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_Transform;
            if (typeof(RectTransform).IsAssignableFrom(componentType) || NeedsRectTransform(componentType))
            {
                MakeRectTransform();
                if (typeof(RectTransform).IsAssignableFrom(componentType)) return m_Transform;
            }
            // RequireComponent and DisallowMultipleComponent are not honoured here: nothing else
            // is added and a second copy is created. The engine adds the required components and
            // refuses such a duplicate.
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            m_Components.Add(component);
            var mb = component as MonoBehaviour;
            if (mb != null)
            {
                Cloner.SerializedDefaults(mb);
                Frame.RegisterBehaviour(mb);
                if (activeInHierarchy) Lifecycle.Activate(mb);
            }
            return component;
        }

        // UI components live on a RectTransform, as the engine makes them.
        private static bool NeedsRectTransform(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                if (t.FullName == "UnityEngine.EventSystems.UIBehaviour" || t.FullName == "UnityEngine.Canvas") return true;
            }
            return false;
        }

        internal void MakeRectTransform()
        {
            if (m_Transform is RectTransform) return;
            var old = m_Transform;
            var rt = new RectTransform();
            rt.gameObject = this;
            old.MoveTo(rt);
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
        }

        // This object and all below it, parents first.
        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (var child in m_Transform.childrenSnapshot())
                foreach (var go in child.gameObject.Hierarchy())
                    yield return go;
        }

        /// <summary>
        /// Compares the whole name only; the engine's Find also treats a name containing '/' as a
        /// path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in Frame.GameObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>
        /// Returns null for any tag without a match, where the engine throws a UnityException if
        /// the tag is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (var go in Frame.GameObjects())
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }

    // The life-cycle messages, found by name on the script's class (any access level) and called by reflection.
    internal static class Lifecycle
    {
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;
        }

        private static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

        internal static Messages Of(MonoBehaviour mb)
        {
            var type = mb.GetType();
            Messages m;
            if (!cache.TryGetValue(type, out m))
            {
                m = new Messages
                {
                    Awake = Find(type, "Awake"),
                    OnEnable = Find(type, "OnEnable"),
                    Start = Find(type, "Start"),
                    Update = Find(type, "Update"),
                    LateUpdate = Find(type, "LateUpdate"),
                    OnDisable = Find(type, "OnDisable"),
                    OnDestroy = Find(type, "OnDestroy"),
                    OnApplicationQuit = Find(type, "OnApplicationQuit"),
                };
                cache[type] = m;
            }
            return m;
        }

        internal static MethodInfo Find(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        // Calls a message; an exception is logged, as the engine does, and the loop goes on.
        internal static object Call(MethodInfo method, object target)
        {
            if (method == null) return null;
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(Of(mb).Awake, mb);
            }
            if (mb.m_Enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.m_EnabledState) return;
            if (!mb.m_Awoken)
            {
                Activate(mb);
                return;
            }
            mb.m_EnabledState = true;
            Call(Of(mb).OnEnable, mb);
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_EnabledState) return;
            mb.m_EnabledState = false;
            Call(Of(mb).OnDisable, mb);
        }

        // The active state in hierarchy of go (and so of the objects below it that are themselves active) changed.
        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            var behaviours = new List<MonoBehaviour>();
            foreach (var g in go.Hierarchy())
            {
                if (!g.m_ActiveSelf && g != go) continue;
                if (g != go && !IsUnderActiveChain(g, go)) continue;
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb) behaviours.Add(mb);
            }
            foreach (var mb in behaviours)
            {
                if (mb.m_Destroyed) continue;
                if (active)
                {
                    if (mb.gameObject.activeInHierarchy) Activate(mb);
                }
                else
                {
                    Disable(mb);
                    Frame.StopCoroutines(mb);
                }
            }
        }

        private static bool IsUnderActiveChain(GameObject g, GameObject top)
        {
            for (var t = g.transform; t != null && t.gameObject != top; t = t.parentInternal)
                if (!t.gameObject.m_ActiveSelf) return false;
            return true;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;
        private readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text ?? string.Empty;
            m_Bytes = System.Text.Encoding.UTF8.GetBytes(m_Text);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
            m_Text = new System.Text.UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
        }

        public string text { get { return m_Text; } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }
}
