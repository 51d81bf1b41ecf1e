// Stand-in for the Unity engine: serialized fields, Instantiate's copy and the loader's empty-prefab rule.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Stand-in only (not Unity API): makes a GameObject carrying a component and fills its serialized fields the way
    /// the engine's loader fills an empty prefab. Null engine-object fields get blank placeholders: a child GameObject
    /// named after the field carrying that component (GameObject/Transform fields: a plain child). Placeholders of
    /// fields named like a prefab or template ("...Prefab", "...Template") are inactive templates whose copies start
    /// active; the other placeholders are active children, as in a real prefab. A field whose component type is found
    /// on the object itself or an ancestor points there. Null lists and arrays get empty ones (null entries of a list or
    /// array the class sizes itself get placeholders, named field name + index), strings "", [Serializable]
    /// classes a new instance (filled too), AnimationCurve a linear 0..1 curve, ScriptableObjects and assets new blank
    /// ones. Placeholders are filled the same way down to MaxDepth levels.
    /// </summary>
    public static class Prefab
    {
        /// <summary>How many levels of placeholders are filled below the created component.</summary>
        public static int MaxDepth = 3;

        public static Component Create(Type componentType, string name = null, Transform parent = null)
        {
            var c = Build(componentType, name, false);
            var go = c.gameObject;
            if (parent != null) go.m_Transform.AttachRaw(parent);
            go.m_Constructing = false;
            go.m_ActiveSelf = true;
            EngineLoop.SyncTree(go);
            return c;
        }

        /// <summary>An inactive template (what Resources.Load hands out for a prefab with no file); its copies start active.</summary>
        internal static Component CreateTemplate(Type componentType, string name)
        {
            var c = Build(componentType, name, true);
            c.gameObject.m_Constructing = false;
            return c;
        }

        /// <summary>
        /// An inactive template from a prefab file: {"ComponentType": {serialized fields as JsonUtility reads them}, ...}.
        /// The first component names the object's main component; each is added, filled as an empty prefab's, then
        /// overwritten with its fields. "children" ({name: {components as in a prefab file}}) become active children.
        /// Gives the GameObject, or the asked-for component of it.
        /// </summary>
        internal static Object CreateTemplate(string json, Type type, string name)
        {
            var components = System.Text.Json.Nodes.JsonNode.Parse(json).AsObject();
            GameObject go = null;
            foreach (var entry in components)
            {
                if (entry.Key == "children") continue;
                go = CreateTemplate(FindComponentType(entry.Key), name).gameObject;
                break;
            }
            if (go == null) { go = new GameObject(name); go.m_ActiveSelf = false; go.m_IsTemplate = true; }
            AddComponents(components, go);
            if (type == typeof(Object) || type == typeof(GameObject)) return go;
            return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        /// <summary>Adds the components a prefab file lists ({"ComponentType": {fields}, ...}), each filled as an empty prefab's, then overwritten with its fields.</summary>
        internal static void AddComponents(System.Text.Json.Nodes.JsonObject components, GameObject go)
        {
            foreach (var entry in components)
            {
                if (entry.Key == "children")
                {
                    foreach (var kid in entry.Value.AsObject()) CreateChild(kid.Value.ToJsonString(), go, kid.Key);
                    continue;
                }
                Type componentType = FindComponentType(entry.Key);
                Component c = go.GetComponent(componentType);
                if (c == null)
                {
                    bool constructing = go.m_Constructing;
                    go.m_Constructing = true;
                    go.AddRequired(componentType, true);
                    c = go.GetComponent(componentType) ?? go.AddComponentRaw(componentType);
                    Fill(c, go, 1);
                    go.m_Constructing = constructing;
                }
                JsonUtility.FromJsonOverwrite(entry.Value.ToJsonString(), c);
            }
        }

        static readonly Dictionary<string, Type> s_ComponentTypes = new Dictionary<string, Type>();

        static Type FindComponentType(string name)
        {
            Type known;
            if (s_ComponentTypes.TryGetValue(name, out known)) return known;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = assembly.GetType(name);
                if (t == null && !assembly.IsDynamic)
                    try { t = Array.Find(assembly.GetExportedTypes(), e => e.Name == name); } catch (NotSupportedException) { }
                if (t != null && typeof(Component).IsAssignableFrom(t)) return s_ComponentTypes[name] = t;
            }
            throw new ArgumentException("Prefab file names an unknown component type: " + name);
        }

        /// <summary>A child of host carrying the component (a GameObject or Transform: a plain child), filled as a placeholder.</summary>
        internal static object CreateChild(Type t, GameObject host, string name)
        {
            bool constructing = host.m_Constructing;
            host.m_Constructing = true;
            object child = Placeholder(t, host, name, 1, false);
            host.m_Constructing = constructing;
            return child;
        }

        /// <summary>An active child of host named name, carrying the components of a prefab file's object.</summary>
        internal static GameObject CreateChild(string json, GameObject host, string name)
        {
            var go = (GameObject)CreateTemplate(json, typeof(GameObject), name);
            go.m_IsTemplate = false;
            go.m_ActiveSelf = true;
            go.m_Transform.AttachRaw(host.m_Transform);
            return go;
        }

        /// <summary>Fills the serialized fields of an existing object (a ScriptableObject made for a missing asset).</summary>
        internal static void FillObject(Object obj) { Fill(obj, obj is Component comp ? comp.gameObject : null, 1); }

        static Component Build(Type componentType, string name, bool template)
        {
            var go = new GameObject(name ?? componentType.Name);
            go.m_Constructing = true;
            go.m_ActiveSelf = false;
            go.m_IsTemplate = template;
            if (componentType != typeof(Transform)) go.AddRequired(componentType, true);
            var c = componentType == typeof(Transform) ? go.m_Transform : go.AddComponentRaw(componentType);
            foreach (var other in go.m_Components.ToArray()) if (other != c && !(other is Transform)) Fill(other, go, 1);
            Fill(c, go, 1);
            return c;
        }

        static bool IsPrefabName(string fieldName)
        {
            string n = fieldName.ToLowerInvariant();
            return n.Contains("prefab") || n.Contains("template");
        }

        static void Fill(object target, GameObject host, int depth)
        {
            foreach (var f in SerializedFields.Fields(target.GetType()))
            {
                object cur = f.GetValue(target);
                object filled = FillValue(f.FieldType, cur, host, f.Name, depth, f);
                if (!ReferenceEquals(filled, cur) || f.FieldType.IsValueType) f.SetValue(target, filled);
            }
        }

        static object FillValue(Type t, object cur, GameObject host, string fieldName, int depth, FieldInfo field)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (cur is Object o && o) return cur;
                // Unity leaves an unassigned engine-object field null when it loads; this stub
                // puts a placeholder there instead, or a matching component found on the object or
                // one of its ancestors.
                return Placeholder(t, host, fieldName, depth);
            }
            if (t == typeof(string)) return cur ?? "";
            if (t == typeof(AnimationCurve))
            {
                var curve = cur as AnimationCurve;
                return curve == null || curve.length == 0 ? AnimationCurve.Linear(0f, 0f, 1f, 1f) : curve;
            }
            if (t.IsArray)
            {
                var et = t.GetElementType();
                if (cur == null) return Array.CreateInstance(et, 0);
                var arr = (Array)cur;
                if (typeof(Object).IsAssignableFrom(et))
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(FillValue(et, arr.GetValue(i), host, fieldName + i, depth, null), i);
                else if (SerializedFields.IsSerializableClass(et) && depth < 10)
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(FillValue(et, arr.GetValue(i), host, fieldName, depth + 1, null), i);
                return cur;
            }
            if (SerializedFields.IsList(t))
            {
                var et = t.GetGenericArguments()[0];
                if (cur == null) return Activator.CreateInstance(t);
                var list = (IList)cur;
                if (typeof(Object).IsAssignableFrom(et))
                    for (int i = 0; i < list.Count; i++) list[i] = FillValue(et, list[i], host, fieldName + i, depth, null);
                else if (SerializedFields.IsSerializableClass(et) && depth < 10)
                    for (int i = 0; i < list.Count; i++) list[i] = FillValue(et, list[i], host, fieldName, depth + 1, null);
                return cur;
            }
            if (SerializedFields.IsSerializableClass(t) || SerializedFields.IsSerializableStruct(t))
            {
                if (depth >= 10) return cur;
                if (cur == null)
                {
                    if (t.IsAbstract) return null;
                    try { cur = Cloner.NewInstance(t); } catch { return null; }
                }
                Fill(cur, host, depth + 1);
                return cur;
            }
            return cur;
        }

        static readonly Dictionary<Type, Type> s_Concrete = new Dictionary<Type, Type>
        {
            { typeof(Renderer), typeof(MeshRenderer) },
            { typeof(Texture), typeof(Texture2D) },
            { typeof(Component), typeof(Transform) },
        };

        static object Placeholder(Type t, GameObject host, string fieldName, int depth, bool shared = true)
        {
            Type concrete = t;
            if (t.IsAbstract && !s_Concrete.TryGetValue(t, out concrete)) return null;
            if (shared && typeof(Component).IsAssignableFrom(t) && t != typeof(Transform) && host != null)
            {
                for (var a = host.m_Transform; a != null; a = a.m_Parent)
                {
                    var found = a.m_GameObject.GetComponent(t);
                    if (found != null) return found;
                }
            }
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                if (depth > MaxDepth) return null;
                var go = new GameObject(fieldName);
                go.m_Constructing = true;
                bool template = IsPrefabName(fieldName) || host == null;
                go.m_IsTemplate = template;
                go.m_ActiveSelf = !template;
                if (host != null) go.m_Transform.AttachRaw(host.m_Transform);
                object result = go;
                if (concrete == typeof(Transform)) result = go.m_Transform;
                else if (concrete != typeof(GameObject))
                {
                    go.AddRequired(concrete, true);
                    var c = go.AddComponentRaw(concrete);
                    Fill(c, go, depth + 1);
                    result = c;
                }
                go.m_Constructing = false;
                return result;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                if (depth > MaxDepth + 2) return null;
                var so = ScriptableObject.CreateInstance(concrete);
                so.name = fieldName;
                Fill(so, null, depth + 1);
                return so;
            }
            try
            {
                var asset = (Object)Cloner.NewInstance(concrete);
                asset.name = fieldName;
                return asset;
            }
            catch { return null; }
        }
    }

    /// <summary>Which fields the engine serializes, and what kinds of values it can hold.</summary>
    internal static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Public non-static non-readonly fields without [NonSerialized], plus [SerializeField] ones, walking base classes.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (s_Fields.TryGetValue(type, out result)) return result;
            var list = new List<FieldInfo>();
            var engine = typeof(SerializedFields).Assembly;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == engine && t != typeof(AnimationCurve)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            result = list.ToArray();
            s_Fields[type] = result;
            return result;
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && !t.IsArray && t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsSerializableStruct(Type t)
        {
            return t.IsValueType && !t.IsPrimitive && !t.IsEnum && t != typeof(decimal) && t.Assembly != typeof(SerializedFields).Assembly
                && t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (IsList(t)) return IsElementType(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(SerializedFields).Assembly) return t.IsValueType || t == typeof(AnimationCurve);
            return IsSerializableClass(t) || IsSerializableStruct(t);
        }

        static bool IsElementType(Type t) { return !t.IsArray && !IsList(t) && IsSerializableType(t); }
    }

    /// <summary>Instantiate: copies a GameObject tree with its components; references inside the tree point at the copies.</summary>
    internal static class Cloner
    {
        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component || original is GameObject)
            {
                GameObject srcRoot = original is GameObject g ? g : ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                var pairs = new List<KeyValuePair<Component, Component>>();
                GameObject dst = CloneTree(srcRoot, map, pairs);
                dst.name = srcRoot.name + "(Clone)";
                foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
                var all = new List<GameObject>();
                Collect(dst, all);
                foreach (var clone in all) clone.m_Constructing = false;
                if (srcRoot.m_IsTemplate) { dst.m_ActiveSelf = true; dst.m_IsTemplate = false; }
                if (parent != null)
                {
                    if (worldSpace && !position.HasValue) { dst.m_Transform.SetParent(parent, true); }
                    else dst.m_Transform.AttachRaw(parent);
                }
                if (position.HasValue) dst.m_Transform.position = position.Value;
                if (rotation.HasValue) dst.m_Transform.rotation = rotation.Value;
                EngineLoop.SyncTree(dst);
                return map[original];
            }
            if (original is Material mat) return new Material(mat) { name = original.name + "(Clone)" };
            var copy = (Object)NewInstance(original.GetType());
            CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so) ScriptableObject.Register(so);
            return copy;
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var c in go.m_Transform.m_Children) Collect(c.m_GameObject, into);
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name);
            dst.m_Constructing = true;
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.m_IsTemplate = src.m_IsTemplate;
            dst.layer = src.layer;
            map[src] = dst;
            map[src.m_Transform] = dst.m_Transform;
            // The copy's root takes the source's local pose as its own. Unity gives a copy made
            // without a parent, or in world space, the original's world pose instead. The two
            // therefore differ for a source whose parent is moved, rotated or scaled.
            dst.m_Transform.localPosition = src.m_Transform.localPosition;
            dst.m_Transform.localRotation = src.m_Transform.localRotation;
            dst.m_Transform.localScale = src.m_Transform.localScale;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = dst.AddComponentRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)nc).SetEnabledRaw(b.enabled);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (var child in src.m_Transform.m_Children)
            {
                if (child.m_Destroyed) continue;
                var cc = CloneTree(child.m_GameObject, map, pairs);
                cc.m_Transform.AttachRaw(dst.m_Transform);
            }
            return dst;
        }

        /// <summary>Engine components the stand-in defines keep their state in non-serialized fields: copy them all.</summary>
        static void CopyAllFields(object src, object dst)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour); t = t.BaseType)
            {
                if (t.Assembly != typeof(Cloner).Assembly) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) f.SetValue(dst, f.GetValue(src));
            }
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            if (src is Object && !(src is MonoBehaviour) && !(src is ScriptableObject)) CopyAllFields(src, dst);
            foreach (var f in SerializedFields.Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        internal static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (depth > 10) return null;
            if (v is AnimationCurve curve) return new AnimationCurve(curve.keys);
            if (t.IsValueType && t.Assembly == typeof(Cloner).Assembly) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (SerializedFields.IsList(t))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in src) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (SerializedFields.IsSerializableClass(t) || SerializedFields.IsSerializableStruct(t))
            {
                object copy = t.IsValueType ? v : NewInstance(t);
                foreach (var f in SerializedFields.Fields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }
    }
}
