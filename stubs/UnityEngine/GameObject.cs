// Stand-in for the Unity engine (UnityEngine): GameObject and Component.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal bool m_ActiveSelf = true;
        internal bool m_Kept;
        internal readonly List<Component> m_Components = new List<Component>();
        readonly Transform m_Transform;

        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag simply compares strings. Unity
        /// rejects a tag that is not defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
            }
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            Attach(m_Transform);
            EngineHost.Register(this);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return !m_Destroyed && m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            EngineHost.RefreshActivation(this);
        }

        public bool CompareTag(string value) { return tag == value; }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null) AddComponent(required);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            SetSerializedDefaults(c);
            Attach(c);
            EngineHost.RefreshActivation(this);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }

        /// <summary>
        /// The object's own components are searched even when the object itself is inactive.
        /// Unity's GetComponentInChildren without includeInactive returns only components on active
        /// GameObjects.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)FindInChildren(this, typeof(T), includeInactive); }

        static Component FindInChildren(GameObject go, Type type, bool includeInactive)
        {
            Component c = go.GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in go.m_Transform.m_Children)
            {
                // A child is skipped only by its own activeSelf flag. Its descendants are reached
                // through the recursion, so a hidden grandparent prunes the whole branch.
                if (!includeInactive && !child.gameObject.m_ActiveSelf) continue;
                c = FindInChildren(child.gameObject, type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                Component c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        /// <summary>
        /// Calls a life-cycle style method on every woken behaviour of this object, disabled ones too.
        /// </summary>
        internal void SendToBehaviours(string method, object arg)
        {
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour b && b.m_Awoken && !b.m_Destroyed && !m_Destroyed) b.Call(method, arg);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject.transform; } }

        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        public bool CompareTag(string value) { return m_GameObject.tag == value; }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
    }
}
