/*
 * Evaluate and FullLength both call Sample first. Sample turns Nodes into a polyline of 16 points
 * per segment and records the running length at each point. Evaluate finds the first sample whose
 * running length reaches the requested distance and blends linearly from the sample before it.
 * Distance therefore follows the polyline, which closely approximates the curve's own length.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 2D Catmull-Rom spline through Nodes, evaluated by distance along it.
/// </summary>
public class Spline2
{
	private const int SamplesPerSegment = 16;

	public List<Vector2> Nodes = new List<Vector2>();

	private readonly List<Vector2> samples = new List<Vector2>();
	private readonly List<float> distances = new List<float>();
	/// <summary>
	/// The cache key is the node count plus the first and last node. Resampling happens only when
	/// one of these changes.
	/// </summary>
	private int sampledNodeCount = -1;
	private Vector2 sampledFirst;
	private Vector2 sampledLast;

	public float FullLength
	{
		get
		{
			Sample();
			return distances.Count > 0 ? distances[distances.Count - 1] : 0f;
		}
	}

	/// <summary>
	/// Position at the given distance from the first node, clamped to the ends.
	/// </summary>
	public Vector2 Evaluate(float distance)
	{
		Sample();
		if (samples.Count == 0)
		{
			return Vector2.zero;
		}
		if (distance <= 0f)
		{
			return samples[0];
		}
		for (int i = 1; i < samples.Count; i++)
		{
			if (distances[i] >= distance)
			{
				float span = distances[i] - distances[i - 1];
				// A zero-length span, as with repeated nodes, returns the earlier sample instead
				// of dividing by zero.
				float t = span > 0f ? (distance - distances[i - 1]) / span : 0f;
				return Vector2.Lerp(samples[i - 1], samples[i], t);
			}
		}
		// Any distance beyond the full length gives the last node.
		return samples[samples.Count - 1];
	}

	private void Sample()
	{
		if (Nodes.Count == sampledNodeCount && (Nodes.Count == 0 || (Nodes[0] == sampledFirst && Nodes[Nodes.Count - 1] == sampledLast)))
		{
			return;
		}
		sampledNodeCount = Nodes.Count;
		samples.Clear();
		distances.Clear();
		if (Nodes.Count == 0)
		{
			return;
		}
		sampledFirst = Nodes[0];
		sampledLast = Nodes[Nodes.Count - 1];
		samples.Add(Nodes[0]);
		distances.Add(0f);
		for (int seg = 0; seg < Nodes.Count - 1; seg++)
		{
			// The end segments repeat the end node in place of the missing neighbour. For segment
			// 0, p0 is Nodes[0].
			Vector2 p0 = Nodes[Mathf.Max(seg - 1, 0)];
			Vector2 p1 = Nodes[seg];
			Vector2 p2 = Nodes[seg + 1];
			Vector2 p3 = Nodes[Mathf.Min(seg + 2, Nodes.Count - 1)];
			for (int s = 1; s <= SamplesPerSegment; s++)
			{
				// s runs from 1 to 16, so t runs from 1/16 to 1. The point at t = 0 is skipped
				// because it equals the last sample of the segment before.
				float t = (float)s / SamplesPerSegment;
				Vector2 p = CatmullRom(p0, p1, p2, p3, t);
				distances.Add(distances[distances.Count - 1] + (p - samples[samples.Count - 1]).magnitude);
				samples.Add(p);
			}
		}
	}

	private static Vector2 CatmullRom(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		// Uniform Catmull-Rom. It gives p1 at t = 0 and p2 at t = 1, so the curve passes through
		// every node.
		return 0.5f * ((2f * p1) + (-p0 + p2) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (-p0 + 3f * p1 - 3f * p2 + p3) * t3);
	}
}
