using System.Collections;
using System.Collections.Generic;
using Fibers;
using UnityEngine;

/// <summary>
/// Hand that shows a chain to drag: it moves along the points again and again until stopped. While
/// paused (the player is touching the board) it waits at the start.
/// </summary>
public class TutorialFinger : MonoBehaviour
{
	[SerializeField] private float secondsPerPoint = 0.4f;
	[SerializeField] private float pauseAtEnd = 0.6f;

	[System.NonSerialized] public bool paused;

	private readonly Fiber fiber = new Fiber();
	private readonly List<Vector3> points = new List<Vector3>();

	public void StartAnimation(List<Vector3> newPoints)
	{
		points.Clear();
		points.AddRange(newPoints);
		gameObject.SetActive(points.Count > 0);
		if (points.Count > 0)
		{
			fiber.Start(Animate());
		}
	}

	public void StopAnimation()
	{
		fiber.Terminate();
		points.Clear();
	}

	private IEnumerator Animate()
	{
		while (true)
		{
			transform.position = points[0];
			while (paused)
			{
				yield return null;
			}
			for (int i = 1; i < points.Count; i++)
			{
				Vector3 from = points[i - 1];
				Vector3 to = points[i];
				yield return FiberAnimation.Animate(secondsPerPoint, t =>
				{
					transform.position = Vector3.Lerp(from, to, t);
				});
			}
			yield return FiberHelper.Wait(pauseAtEnd);
		}
	}

	void OnDestroy()
	{
		fiber.Terminate();
	}
}
