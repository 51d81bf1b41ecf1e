// Stand-in for the Unity engine: renderers, meshes, materials, textures and cameras keep their values and draw nothing.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public Material sharedMaterial { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); } }
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];

        public void Clear() { m_Vertices = new Vector3[0]; m_Triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void SetTriangles(List<int> tris, int submesh) { triangles = tris.ToArray(); }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        Material() { }
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
        }

        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
    }

    public class Texture : Object { }

    public sealed class Texture2D : Texture { }

    /// <summary>An orthographic camera over the whole screen: orthographicSize is half the view height in world units.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        float Aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

        /// <summary>Screen pixels to world: x,y about the camera's position (its rotation and scale applied), z the distance in front.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float vx = Screen.width == 0 ? 0.5f : p.x / Screen.width, vy = Screen.height == 0 ? 0.5f : p.y / Screen.height;
            return transform.TransformPoint(new Vector3((vx - 0.5f) * 2f * orthographicSize * Aspect, (vy - 0.5f) * 2f * orthographicSize, p.z));
        }
        /// <summary>The inverse of ScreenToWorldPoint (the player uses it to touch a world position).</summary>
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 local = transform.InverseTransformPoint(w);
            float h = orthographicSize, ww = h * Aspect;
            float vx = ww == 0 ? 0.5f : local.x / (2f * ww) + 0.5f, vy = h == 0 ? 0.5f : local.y / (2f * h) + 0.5f;
            return new Vector3(vx * Screen.width, vy * Screen.height, local.z);
        }
    }
}
