using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Line drawn through the cells of the dragged chain: a flat strip mesh of the given width through
/// the added points, rebuilt whenever a point is added.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class SimpleTrailMesh : MonoBehaviour
{
	public float width = 20f;

	private readonly List<Vector3> points = new List<Vector3>();
	private Mesh mesh;

	public void Clear()
	{
		points.Clear();
		Rebuild();
	}

	/// <summary>
	/// Adds a world position to the end of the trail.
	/// </summary>
	public void AddPoint(Vector3 worldPosition)
	{
		points.Add(transform.InverseTransformPoint(worldPosition));
		Rebuild();
	}

	private void Rebuild()
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null)
		{
			return;
		}
		if (mesh == null)
		{
			mesh = new Mesh();
			filter.sharedMesh = mesh;
		}
		mesh.Clear();
		if (points.Count < 2)
		{
			return;
		}

		var vertices = new List<Vector3>(points.Count * 2);
		var triangles = new List<int>((points.Count - 1) * 6);
		for (int i = 0; i < points.Count; i++)
		{
			Vector3 forward = (i < points.Count - 1 ? points[i + 1] - points[i] : points[i] - points[i - 1]);
			Vector3 side = new Vector3(-forward.y, forward.x, 0f).normalized * (width * 0.5f);
			vertices.Add(points[i] + side);
			vertices.Add(points[i] - side);
			if (i > 0)
			{
				int previousVertex = (i - 1) * 2;
				triangles.Add(previousVertex);
				triangles.Add(previousVertex + 2);
				triangles.Add(previousVertex + 1);
				triangles.Add(previousVertex + 1);
				triangles.Add(previousVertex + 2);
				triangles.Add(previousVertex + 3);
			}
		}
		mesh.SetVertices(vertices);
		mesh.SetTriangles(triangles, 0);
	}
}
