// Stand-in for UnityEngine.GameObject (Unity engine): components, active state, tags, Find, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_LiveActive;      // activeInHierarchy as the lifecycle last saw it
        internal bool m_IsAsset;         // a prefab/asset (Resources): not in the scene, no lifecycle
        internal bool m_Placeholder;     // stands for a scene/prefab object whose content is unknown
        internal bool m_DontDestroy;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true, false) { }
        public GameObject(string name, params Type[] components) : this(name, true, false)
        {
            if (components != null)
                foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool active, bool asset)
        {
            this.name = name;
            m_ActiveSelf = active;
            m_IsAsset = asset;
            m_Transform = (Transform)Engine.AddComponentRaw(this, typeof(Transform), false);
            if (!asset)
            {
                Engine.s_Objects.Add(this);
                m_LiveActive = active;
            }
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy { get { return !m_IsAsset && !m_Destroyed && ActiveChain; } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        internal bool ActiveChain
        {
            get
            {
                for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
                    if (!t.gameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        public bool isStatic { get; set; }
        public int layer { get; set; }
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.Reconcile(this);
        }
        public void SetActiveRecursively(bool state)
        {
            foreach (Transform t in Engine.Subtree(m_Transform)) t.gameObject.m_ActiveSelf = state;
            Engine.Reconcile(this);
        }

        // ---- Find ----
        public static GameObject Find(string name) { return Engine.FindGameObject(name); }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag that no object uses gives null here, unlike Unity, which throws when the tag is
        /// not defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.s_Objects.ToArray())
                if (!go.m_Destroyed && go.activeInHierarchy && go.m_Tag == tag) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> l = new List<GameObject>();
            foreach (GameObject go in Engine.s_Objects.ToArray())
                if (!go.m_Destroyed && go.activeInHierarchy && go.m_Tag == tag) l.Add(go);
            return l.ToArray();
        }

        // ---- Components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            // On an object that stands for unknown content, a missing component of an allowed type
            // is added and returned, where Unity would give null.
            if (m_Placeholder && Engine.CanPlaceholder(type)) return AddComponent(type);
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return Engine.Cast<T>(GetComponents(typeof(T))); }
        public Component[] GetComponents(Type type)
        {
            List<Component> l = new List<Component>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) l.Add(c);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (Transform t in Engine.Subtree(m_Transform))
            {
                GameObject go = t.gameObject;
                if (!includeInactive && !go.ActiveChain) continue;
                foreach (Component c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            if (m_Placeholder && Engine.CanPlaceholder(type)) return AddComponent(type);
            return null;
        }
        public T[] GetComponentsInChildren<T>() { return Engine.Cast<T>(GetComponentsInChildren(typeof(T), false)); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Engine.Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> l = new List<Component>();
            foreach (Transform t in Engine.Subtree(m_Transform))
            {
                GameObject go = t.gameObject;
                if (!includeInactive && !go.ActiveChain) continue;
                foreach (Component c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) l.Add(c);
            }
            return l.ToArray();
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        /// <summary>
        /// Ignores active state, so components on inactive objects and parents are found, while
        /// Unity's GetComponentInParent skips inactive objects by default.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
                foreach (Component c in t.gameObject.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<Component> l = new List<Component>();
            for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                if (!includeInactive && !t.gameObject.ActiveChain) continue;
                foreach (Component c in t.gameObject.m_Components)
                    if (!c.m_Destroyed && c is T) l.Add(c);
            }
            return Engine.Cast<T>(l.ToArray());
        }

        // ---- Messages ----
        public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver, 0); }
        public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver, 0); }
        public void SendMessage(string methodName, SendMessageOptions options) { Engine.SendMessage(this, methodName, null, false, options, 0); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(this, methodName, value, true, options, 0); }
        public void SendMessageUpwards(string methodName) { Engine.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver, 1); }
        public void SendMessageUpwards(string methodName, object value) { Engine.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver, 1); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { Engine.SendMessage(this, methodName, null, false, options, 1); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(this, methodName, value, true, options, 1); }
        public void BroadcastMessage(string methodName) { Engine.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver, 2); }
        public void BroadcastMessage(string methodName, object parameter) { Engine.SendMessage(this, methodName, parameter, true, SendMessageOptions.RequireReceiver, 2); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { Engine.SendMessage(this, methodName, null, false, options, 2); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Engine.SendMessage(this, methodName, parameter, true, options, 2); }
    }
}
