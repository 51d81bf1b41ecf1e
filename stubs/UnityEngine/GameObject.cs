// Stand-in for the Unity engine: GameObject with components, activation, tags, messages and Find.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal readonly Transform m_Transform;
        internal bool m_ActiveSelf = true;
        /// <summary>True while the engine builds the object (clone or prefab): no lifecycle calls yet.</summary>
        internal bool m_Constructing;
        /// <summary>A prefab template (a placeholder or a loaded prefab): its copies start active.</summary>
        internal bool m_IsTemplate;

        /// <summary>
        /// Only this constructor exists in this stub; Unity also has a parameterless one and one
        /// that takes component types to add.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineLoop.Register(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored here; Unity rejects layers outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            m_ActiveSelf = value;
            if (!m_Constructing) EngineLoop.SyncTree(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_Transform;
            AddRequired(componentType, false);
            var c = AddComponentRaw(componentType);
            if (!m_Constructing && c is Behaviour b) EngineLoop.SyncBehaviour(b);
            return c;
        }
        /// <summary>Adds the components a [RequireComponent] asks for and the object lacks.</summary>
        internal void AddRequired(Type componentType, bool raw)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var t = req.m_Type0;
                if (t == null || t == componentType || GetComponent(t) != null || t.IsAbstract) continue;
                if (raw) { AddRequired(t, true); AddComponentRaw(t); }
                else AddComponent(t);
            }
        }
        internal Component AddComponentRaw(Type componentType)
        {
            var c = (Component)Cloner.NewInstance(componentType);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb) EngineLoop.Register(mb);
            return c;
        }

        static bool Matches(Component c, Type t) { return !c.m_Destroyed && t.IsInstanceOfType(c); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (Matches(c, type)) return c;
            return null;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (var child in m_Transform.m_Children.ToArray())
            {
                if (!includeInactive && !child.m_GameObject.m_ActiveSelf) continue;
                c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            foreach (var c in CollectInChildren(typeof(T), includeInactive)) l.Add((T)(object)c);
            return l.ToArray();
        }
        List<Component> CollectInChildren(Type type, bool includeInactive)
        {
            var result = new List<Component>();
            if (includeInactive || activeInHierarchy) Collect(this, type, includeInactive, result);
            return result;
        }
        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> result)
        {
            foreach (var c in go.m_Components) if (Matches(c, type)) result.Add(c);
            foreach (var child in go.m_Transform.m_Children)
                if (includeInactive || child.m_GameObject.m_ActiveSelf) Collect(child.m_GameObject, type, includeInactive, result);
        }

        // ---- messages ----
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            // This stub has only this three-argument SendMessage and two BroadcastMessage
            // overloads; Unity also has forms taking just the method name, or the name with a
            // value or with options, plus SendMessageUpwards.
            if (!Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!Broadcast(this, methodName, parameter) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        static bool Broadcast(GameObject go, string methodName, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool any = Deliver(go, methodName, value);
            foreach (var child in go.m_Transform.m_Children.ToArray()) any |= Broadcast(child.m_GameObject, methodName, value);
            return any;
        }
        /// <summary>Calls the named method (any visibility, no argument or one) on each MonoBehaviour of the object.</summary>
        static bool Deliver(GameObject go, string methodName, object value)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.m_Destroyed) continue;
                MethodInfo m = Lifecycle.FindMessage(c.GetType(), methodName, value);
                if (m == null) continue;
                any = true;
                object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
                Lifecycle.Invoke(mb, m, args);
            }
            return any;
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var go in EngineLoop.AllGameObjects())
                {
                    if (go.m_Destroyed || go.m_Transform.m_Parent != null || go.name != parts[0] || !go.activeInHierarchy) continue;
                    var t = parts.Length > 1 ? go.m_Transform.Find(parts[1]) : go.m_Transform;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var go in EngineLoop.AllGameObjects())
                if (!go.m_Destroyed && go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
