// Stand-in for the Unity engine: JsonUtility over the engine's serialized fields (System.Text.Json underneath).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Reads the serialized fields (as Prefab/Instantiate see them). Vectors, colours and quaternions
    /// are objects with their component names; enums are numbers or names; AnimationCurve is {"keys":[{time,value,
    /// inTangent,outTangent}]}; an engine-object field given as a string is loaded with Resources.Load(path, fieldType), or,
    /// as "#path", is the object at that path below the component's own object (set by a field before it); given as an object (in a
    /// component's fields) it is a child named after the field (plus the index in a list) carrying that component, filled
    /// as an empty prefab's placeholder and then with the object's fields, and with the more "components" it lists as a
    /// prefab file does; for a GameObject field the object lists the child's components as a prefab file does. Its
    /// "children" ({name: {components as in a prefab file}}) become active children of it; "m_IsActive": false starts the
    /// child hidden, as a prefab's inactive object.
    /// </summary>
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            Overwrite(JsonNode.Parse(json) as JsonObject, objectToOverwrite);
        }

        static void Overwrite(JsonObject obj, object target)
        {
            if (obj == null) return;
            foreach (var f in SerializedFields.Fields(target.GetType()))
            {
                JsonNode node;
                if (!TryGet(obj, f, out node)) continue;
                f.SetValue(target, Read(node, f.FieldType, f.GetValue(target), target as Component, f.Name));
            }
        }

        static bool TryGet(JsonObject obj, FieldInfo f, out JsonNode node)
        {
            if (obj.TryGetPropertyValue(f.Name, out node)) return true;
            foreach (var a in f.GetCustomAttributes<FormerlySerializedAsAttribute>())
                if (obj.TryGetPropertyValue(a.oldName, out node)) return true;
            return false;
        }

        static float F(JsonObject o, string n, float d = 0f) { JsonNode v; return o != null && o.TryGetPropertyValue(n, out v) && v != null ? v.GetValue<float>() : d; }

        static object Read(JsonNode node, Type t, object current, Component host = null, string name = null)
        {
            if (node == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return node is JsonValue ? node.ToString() : node.ToJsonString();
            if (t == typeof(bool)) return node.GetValue<bool>();
            if (t.IsEnum)
            {
                var v = node.AsValue();
                string s;
                if (v.TryGetValue(out s)) return Enum.Parse(t, s, true);
                return Enum.ToObject(t, v.GetValue<long>());
            }
            if (t.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), t, CultureInfo.InvariantCulture);
            if (t == typeof(decimal)) return node.GetValue<decimal>();
            var o = node as JsonObject;
            if (t == typeof(Vector2)) return new Vector2(F(o, "x"), F(o, "y"));
            if (t == typeof(Vector3)) return new Vector3(F(o, "x"), F(o, "y"), F(o, "z"));
            if (t == typeof(Vector4)) return new Vector4(F(o, "x"), F(o, "y"), F(o, "z"), F(o, "w"));
            if (t == typeof(Quaternion)) return new Quaternion(F(o, "x"), F(o, "y"), F(o, "z"), F(o, "w", 1f));
            if (t == typeof(Color)) return new Color(F(o, "r"), F(o, "g"), F(o, "b"), F(o, "a", 1f));
            if (t == typeof(Color32)) return new Color32((byte)F(o, "r"), (byte)F(o, "g"), (byte)F(o, "b"), (byte)F(o, "a", 255f));
            if (t == typeof(Keyframe)) return new Keyframe(F(o, "time"), F(o, "value"), F(o, "inTangent"), F(o, "outTangent"));
            if (t == typeof(AnimationCurve))
            {
                var keys = new List<Keyframe>();
                JsonNode k;
                if (o != null && o.TryGetPropertyValue("keys", out k) && k is JsonArray ka)
                    foreach (var e in ka) keys.Add((Keyframe)Read(e, typeof(Keyframe), null));
                return new AnimationCurve(keys.ToArray());
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (node is JsonValue v && v.TryGetValue(out string path))
                {
                    if (!path.StartsWith("#") || host == null) return Resources.Load(path, t);
                    Transform found = host.transform.Find(path.Substring(1));
                    if (found == null || t == typeof(Transform)) return found;
                    return t == typeof(GameObject) ? (object)found.gameObject : found.gameObject.GetComponent(t);
                }
                if (node is JsonObject inline && host != null)
                {
                    // The object given replaces the field's blank placeholder.
                    GameObject placeholder = current as GameObject ?? (current as Component)?.gameObject;
                    if (placeholder != null && placeholder.transform.parent == host.transform && placeholder.name == name)
                        Object.DestroyImmediate(placeholder);
                    JsonNode more, kids, active;
                    object child;
                    GameObject childObject;
                    if (t == typeof(GameObject))
                    {
                        var components = (JsonObject)inline.DeepClone();
                        components.Remove("children");
                        components.Remove("m_IsActive");
                        child = childObject = Prefab.CreateChild(components.ToJsonString(), host.gameObject, name);
                    }
                    else
                    {
                        child = Prefab.CreateChild(t, host.gameObject, name);
                        childObject = child as GameObject ?? ((Component)child).gameObject;
                        if (child is Component cc) Overwrite(inline, cc);
                        if (inline.TryGetPropertyValue("components", out more)) Prefab.AddComponents(more.AsObject(), childObject);
                    }
                    if (inline.TryGetPropertyValue("children", out kids))
                        foreach (var kid in kids.AsObject())
                            Prefab.CreateChild(kid.Value.ToJsonString(), childObject, kid.Key);
                    if (inline.TryGetPropertyValue("m_IsActive", out active)) childObject.m_ActiveSelf = active.GetValue<bool>();
                    return child;
                }
                return current;
            }
            if (t.IsArray)
            {
                var list = ReadList(node as JsonArray, t.GetElementType(), host, name);
                var arr = Array.CreateInstance(t.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
                return arr;
            }
            if (SerializedFields.IsList(t))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in ReadList(node as JsonArray, t.GetGenericArguments()[0], host, name)) nl.Add(e);
                return nl;
            }
            if (o != null && (t.IsClass || t.IsValueType))
            {
                object target = current ?? Cloner.NewInstance(t);
                Overwrite(o, target);
                return target;
            }
            return current;
        }

        static List<object> ReadList(JsonArray a, Type et, Component host, string name)
        {
            var l = new List<object>();
            if (a != null) foreach (var e in a) l.Add(Read(e, et, null, host, name + l.Count));
            return l;
        }
    }
}
