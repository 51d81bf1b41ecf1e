// Stand-in for the Unity engine: Resources (files in a Resources folder next to the binaries), TextAsset, AssetBundle, WWW (no network).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    /// <summary>
    /// Loads from AppContext.BaseDirectory/Resources (src/Resources copied next to the binaries). The path has no
    /// extension; .json, .txt, .bytes, .xml, .csv are tried (case-insensitive). Text files give a TextAsset; a
    /// ScriptableObject type gets a new instance filled from a .json file (JsonUtility) or blank; a prefab file (Name.prefab.json: {"ComponentType": {its serialized fields}, ...})
    /// gives an inactive template GameObject with those components (or the asked-for component of it); a GameObject or
    /// component type with no file gets a blank inactive prefab template (Prefab's empty-prefab rule).
    /// The same path and type give the same object until EngineLoop.Reset.
    /// </summary>
    public static class Resources
    {
        static readonly string[] s_Extensions = { "", ".json", ".prefab.json", ".txt", ".bytes", ".xml", ".csv", ".yaml", ".html" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static string s_Root;

        /// <summary>Stand-in only: the folder Resources reads (default: the Resources folder next to the binaries).</summary>
        public static string RootPath
        {
            get { return s_Root ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { s_Root = value; ClearCache(); }
        }

        internal static void ClearCache() { s_Cache.Clear(); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            string key = path.Replace('\\', '/').ToLowerInvariant() + "|" + type.FullName;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached != null) return cached;
            Object result = LoadUncached(path.Replace('\\', '/'), type);
            if (result != null) s_Cache[key] = result;
            return result;
        }

        static Object LoadUncached(string path, Type type)
        {
            string file = FindFile(path);
            string shortName = Path.GetFileName(path);
            if (file != null)
            {
                byte[] data = File.ReadAllBytes(file);
                if (file.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase)) return Prefab.CreateTemplate(new TextAsset(data).text, type, shortName);
                if (type == typeof(Object) || type == typeof(TextAsset)) return new TextAsset(data) { name = shortName };
                string json = new TextAsset(data).text;
                if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    var so = ScriptableObject.CreateInstance(type);
                    so.name = shortName;
                    JsonUtility.FromJsonOverwrite(json, so);
                    Prefab.FillObject(so);
                    return so;
                }
                if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    var c = Prefab.CreateTemplate(type, shortName);
                    JsonUtility.FromJsonOverwrite(json, c);
                    return c;
                }
                if (type == typeof(GameObject)) return Template(type, shortName);
                return null;
            }
            if (type == typeof(TextAsset) || shortName.Length == 0) return null;
            return Template(type, shortName);
        }

        static Object Template(Type type, string name)
        {
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                var go = new GameObject(name);
                go.m_ActiveSelf = false;
                go.m_IsTemplate = true;
                return go;
            }
            if (type.IsAbstract) return null;
            if (typeof(Component).IsAssignableFrom(type)) return Prefab.CreateTemplate(type, name);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                Prefab.FillObject(so);
                return so;
            }
            try
            {
                var asset = (Object)Cloner.NewInstance(type);
                asset.name = name;
                return asset;
            }
            catch { return null; }
        }

        /// <summary>The file for a resource path (without extension), matched case-insensitively like the engine.</summary>
        static string FindFile(string path)
        {
            string dir = RootPath;
            string[] parts = path.Trim('/').Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                dir = FindEntry(dir, parts[i], true);
                if (dir == null) return null;
            }
            foreach (var ext in s_Extensions)
            {
                string f = FindEntry(dir, parts[parts.Length - 1] + ext, false);
                if (f != null) return f;
            }
            return null;
        }

        static string FindEntry(string dir, string name, bool directory)
        {
            if (!Directory.Exists(dir)) return null;
            string exact = Path.Combine(dir, name);
            if (directory ? Directory.Exists(exact) : File.Exists(exact)) return exact;
            foreach (var e in directory ? Directory.GetDirectories(dir) : Directory.GetFiles(dir))
                if (string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase)) return e;
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    /// <summary>A bundle on this machine: a folder under Resources whose files are its assets.</summary>
    public sealed class AssetBundle : Object
    {
        readonly string m_Path;
        internal AssetBundle(string path) { m_Path = path; }
        public T LoadAsset<T>(string name) where T : Object { return Resources.Load<T>(m_Path + "/" + name); }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    /// <summary>There is no network: every request finishes at once, with a file:// folder under Resources as its bundle, else with an error.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly AssetBundle m_Bundle;

        public WWW(string url)
        {
            string dir = url != null && url.StartsWith("file://") ? url.Substring(7) : null;
            if (dir != null && Directory.Exists(dir)) m_Bundle = new AssetBundle(Path.GetRelativePath(Path.GetFullPath(Resources.RootPath), dir).Replace('\\', '/'));
            else Debug.Log("WWW: no network, request not sent: " + url);
        }

        public string error { get { return m_Bundle != null ? null : "No network access in this build"; } }
        public AssetBundle assetBundle { get { return m_Bundle; } }
        public override bool keepWaiting { get { return false; } }
        public void Dispose() { }

        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
    }
}
