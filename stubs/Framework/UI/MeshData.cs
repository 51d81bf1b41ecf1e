// Replacement for the maker's UI toolkit: the vertex buffers a widget fills when its geometry is rebuilt.
using System.Collections.Generic;
using UnityEngine;

public class MeshData
{
    public readonly List<Vector3> verts = new List<Vector3>();
    public readonly List<Vector2> uvs = new List<Vector2>();
    public readonly List<Color> colors = new List<Color>();
    public readonly List<int> indices = new List<int>();

    public void Clear()
    {
        verts.Clear();
        uvs.Clear();
        colors.Clear();
        indices.Clear();
    }

    /// <summary>Replaces the mesh's content with these buffers, each vertex moved by offset.</summary>
    public void ApplyToMesh(Mesh mesh, Vector3 offset)
    {
        Vector3[] vertices = new Vector3[verts.Count];
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = verts[i] + offset;
        }
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uvs.ToArray();
        mesh.colors = colors.ToArray();
        mesh.triangles = indices.ToArray();
    }
}
