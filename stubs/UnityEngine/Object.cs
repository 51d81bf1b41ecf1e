// Stand-in for the Unity engine: the base object with the engine's null semantics, Instantiate and Destroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { DontSave = 52 }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        static int s_NextId;
        /// <summary>
        /// In this stub every object gets the next positive number, counting up from 1, and
        /// GetHashCode returns it; in Unity, objects created at run time get negative instance IDs
        /// and assets get positive ones.
        /// </summary>
        readonly int m_InstanceId = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;
        internal bool m_DestroyPending;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value ?? ""; }
        public HideFlags hideFlags { get; set; }

        public override int GetHashCode() { return m_InstanceId; }
        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, (Object)other);
        }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNullOrDestroyed(Object o) { return (object)o == null || o.m_Destroyed; }
        static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool ln = IsNullOrDestroyed(lhs), rn = IsNullOrDestroyed(rhs);
            if (ln || rn) return ln && rn;
            return ReferenceEquals(lhs, rhs);
        }
        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
        public static implicit operator bool(Object exists) { return !IsNullOrDestroyed(exists); }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, null, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, null, true, position, rotation); }

        // ---- Destroy ----
        /// <summary>Destroys at the end of the current frame (or after t seconds), like the engine.</summary>
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNullOrDestroyed(obj)) EngineLoop.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNullOrDestroyed(obj)) EngineLoop.DestroyNow(obj); }

        // ---- Find ----
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
        /// <summary>Active objects of the type (components on active GameObjects); the array has the element type asked for.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in EngineLoop.AllGameObjects())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { found.Add(go); continue; }
                foreach (var c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            foreach (var so in ScriptableObject.s_Live)
                if (!so.m_Destroyed && type.IsInstanceOfType(so)) found.Add(so);
            Array result = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }
        internal override string GetName() { return m_GameObject == null ? base.GetName() : m_GameObject.name; }
        internal override void SetName(string value) { if (m_GameObject == null) base.SetName(value); else m_GameObject.name = value; }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void BroadcastMessage(string methodName, object parameter) { gameObject.BroadcastMessage(methodName, parameter); }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null && !m_GameObject.m_Constructing) EngineLoop.OnEnabledChanged(this);
            }
        }
        internal void SetEnabledRaw(bool value) { m_Enabled = value; }
        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }

    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> s_Live = new List<ScriptableObject>();

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Cloner.NewInstance(type);
            so.name = "";
            s_Live.Add(so);
            Lifecycle.Call(so, "Awake");
            Lifecycle.Call(so, "OnEnable");
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>Registers a ScriptableObject made without CreateInstance (a copy or a loaded asset).</summary>
        internal static void Register(ScriptableObject so) { s_Live.Add(so); }
    }
}
