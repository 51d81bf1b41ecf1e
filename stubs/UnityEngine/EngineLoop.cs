// Stand-in for the Unity engine: the frame loop (lifecycle order, coroutines, deferred destroy) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Stand-in only (not Unity API): runs the engine's frames. Frame(dt): Start for components not started yet,
    /// Update, the FrameUpdate event, coroutines, LateUpdate, then the end-of-frame destroys.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>Fired once a frame after Update (schedulers such as Fibers hook in here).</summary>
        public static event Action FrameUpdate;

        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_DelayedDestroy = new List<KeyValuePair<Object, float>>();
        static bool s_AnyDestroyed;

        internal static void Register(GameObject go) { s_GameObjects.Add(go); }
        internal static void Register(MonoBehaviour mb) { s_Behaviours.Add(mb); }
        internal static List<GameObject> AllGameObjects() { return new List<GameObject>(s_GameObjects); }

        /// <summary>Runs one frame of deltaTime seconds (real time; Time.deltaTime is scaled by Time.timeScale).</summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);

            for (int i = s_DelayedDestroy.Count - 1; i >= 0; i--)
                if (s_DelayedDestroy[i].Value <= Time.time) { ScheduleDestroy(s_DelayedDestroy[i].Key, 0f); s_DelayedDestroy.RemoveAt(i); }

            // Frame never calls FixedUpdate or OnGUI in this stub, unlike Unity, which also runs
            // FixedUpdate on fixed time steps before Update.
            RunStarts();
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed) Lifecycle.Call(mb, "Update");

            var frameUpdate = FrameUpdate;
            if (frameUpdate != null)
            {
                try { frameUpdate(); } catch (Exception ex) { Debug.LogException(ex); }
            }

            RunCoroutines();

            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed) Lifecycle.Call(mb, "LateUpdate");

            RunDestroys();
            Input.EndFrame();
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                bool any = false;
                foreach (var mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || !mb.m_EnabledState || mb.m_Destroyed) continue;
                    mb.m_Started = true;
                    any = true;
                    Lifecycle.Call(mb, "Start");
                }
                if (!any) break;
            }
        }

        static void RunCoroutines()
        {
            if (s_Coroutines.Count == 0) return;
            foreach (var c in s_Coroutines.ToArray())
                if (c.IsReady) c.Step();
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---- activation and enabling ----
        /// <summary>Brings every behaviour of the object and its children in line with its active and enabled state.</summary>
        internal static void SyncTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is Behaviour b) SyncBehaviour(b);
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (!child.m_GameObject.m_Destroyed) SyncTree(child.m_GameObject);
        }

        internal static void OnEnabledChanged(Behaviour b) { SyncBehaviour(b); }

        internal static void SyncBehaviour(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.m_Destroyed || mb.m_GameObject == null) return;
            bool active = mb.m_GameObject.activeInHierarchy;
            if (active && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Lifecycle.Call(mb, "Awake");
                if (mb.m_Destroyed) return;
                active = mb.m_GameObject.activeInHierarchy;
            }
            bool want = active && mb.enabled && mb.m_Awoken;
            if (want && !mb.m_EnabledState)
            {
                mb.m_EnabledState = true;
                Lifecycle.Call(mb, "OnEnable");
            }
            else if (!want && mb.m_EnabledState)
            {
                mb.m_EnabledState = false;
                Lifecycle.Call(mb, "OnDisable");
            }
            if (!active) mb.StopAllCoroutines();
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f) { s_DelayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); return; }
            if (obj.m_DestroyPending) return;
            obj.m_DestroyPending = true;
            s_PendingDestroy.Add(obj);
        }

        static void RunDestroys()
        {
            int guard = 0;
            while (s_PendingDestroy.Count > 0 && guard++ < 64)
            {
                var batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            if (s_AnyDestroyed)
            {
                s_AnyDestroyed = false;
                s_GameObjects.RemoveAll(g => g.m_Destroyed);
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
                ScriptableObject.s_Live.RemoveAll(s => s.m_Destroyed);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            s_AnyDestroyed = true;
            if (obj is GameObject go) { DestroyGameObject(go); return; }
            if (obj is Transform tr) { Debug.LogError("Can't destroy Transform component of '" + tr.name + "'. Destroy the GameObject instead."); tr.m_DestroyPending = false; return; }
            if (obj is Component c)
            {
                DestroyComponent(c);
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
                return;
            }
            if (obj is ScriptableObject so)
            {
                Lifecycle.Call(so, "OnDisable");
                Lifecycle.Call(so, "OnDestroy");
            }
            obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.m_EnabledState) { mb.m_EnabledState = false; Lifecycle.Call(mb, "OnDisable"); }
                if (mb.m_Awoken) Lifecycle.Call(mb, "OnDestroy");
                mb.StopAllCoroutines();
            }
            c.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            var all = new List<GameObject>();
            CollectTree(go, all);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_EnabledState && !mb.m_Destroyed) { mb.m_EnabledState = false; Lifecycle.Call(mb, "OnDisable"); }
            foreach (var g in all)
            {
                foreach (var c in g.m_Components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
                g.m_Transform.m_Destroyed = true;
                g.m_Destroyed = true;
            }
            go.m_Transform.AttachRaw(null);
        }

        static void CollectTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.m_Transform.m_Children.ToArray()) CollectTree(child.m_GameObject, into);
        }

        /// <summary>Stand-in only: destroys every object at once (OnDisable/OnDestroy run) and resets Time, Input, the loaded
        /// resources, the PlayerPrefs cache (re-read from the file), Application's Quit/OpenURL records and Random (seed 0). Tests call it between tests.</summary>
        public static void Reset()
        {
            // OnDestroy handlers may make new objects (a singleton's getter): those are destroyed too.
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (var go in s_GameObjects.ToArray())
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null) { DestroyNow(go); any = true; }
                foreach (var so in ScriptableObject.s_Live.ToArray()) if (!so.m_Destroyed) { DestroyNow(so); any = true; }
                if (!any) break;
            }
            foreach (var go in s_GameObjects)
            {
                foreach (var c in go.m_Components) c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            foreach (var so in ScriptableObject.s_Live) so.m_Destroyed = true;
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_DelayedDestroy.Clear();
            ScriptableObject.s_Live.Clear();
            s_AnyDestroyed = false;
            Time.ResetTime();
            Input.ResetInput();
            Resources.ClearCache();
            PlayerPrefs.Unload();
            Lifecycle.s_Reported.Clear();
            Random.InitState(0);
            Application.QuitRequested = false;
            Application.LastOpenedURL = null;
        }
    }

    /// <summary>Finds the engine's message methods by reflection (any visibility, as the engine does) and calls them.</summary>
    internal static class Lifecycle
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo FindParameterless(Type type, string name)
        {
            Dictionary<string, MethodInfo> perType;
            if (!s_Cache.TryGetValue(type, out perType)) s_Cache[type] = perType = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (perType.TryGetValue(name, out m)) return m;
            for (var t = type; t != null && t.Assembly != typeof(Lifecycle).Assembly; t = t.BaseType)
            {
                m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            perType[name] = m;
            return m;
        }

        /// <summary>A method of that name taking no argument, or one argument the value fits.</summary>
        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            for (var t = type; t != null && t.Assembly != typeof(Lifecycle).Assembly; t = t.BaseType)
            {
                MethodInfo noArg = null;
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value))) return m;
                    if (ps.Length == 1 && value == null && ps[0].IsOptional) return m;
                    if (ps.Length == 0) noArg = m;
                }
                if (noArg != null) return noArg;
            }
            return null;
        }

        internal static void Call(Object target, string name)
        {
            var m = FindParameterless(target.GetType(), name);
            if (m != null) Invoke(target, m, null);
        }

        internal static void Invoke(Object target, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb && !mb.m_Destroyed) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Report(target, m, ex.InnerException ?? ex); }
        }

        internal static readonly HashSet<string> s_Reported = new HashSet<string>();
        /// <summary>Logs an exception thrown by a script; the same failure from the same method repeating each frame is logged once.</summary>
        internal static void Report(Object target, MethodInfo m, Exception ex)
        {
            string where = ex.StackTrace == null ? "" : ex.StackTrace.Split('\n')[0];
            string key = target.GetType().FullName + "." + m.Name + "|" + ex.GetType().FullName + "|" + where;
            if (s_Reported.Count > 10000) s_Reported.Clear();
            // Unity logs every exception a script throws; here a repeat with the same type, method
            // and first stack line goes only to Application.RaiseLog and not through
            // Debug.LogException.
            if (!s_Reported.Add(key)) { Application.RaiseLog(ex.ToString(), "", LogType.Exception); return; }
            Debug.LogException(ex);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// In this stub this is always the same as Time.time; in Unity it counts from the last
        /// scene load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            if (dt < 0f) dt = 0f;
            frameCount++;
            // This only grows by the dt passed to Frame; Unity's realtimeSinceStartup follows the
            // wall clock, whatever frames run.
            realtimeSinceStartup += dt;
            // Here deltaTime is dt times timeScale with no upper bound; Unity caps it at
            // Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void ResetTime()
        {
            time = deltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
