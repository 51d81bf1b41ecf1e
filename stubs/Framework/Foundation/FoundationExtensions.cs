// Replacement for the maker's VelviNia.Foundation extension methods on lists, vectors and game objects.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class FoundationExtensions
{
	/// <summary>
	/// A uniformly chosen element, drawn from the engine's (seedable) Random; an empty list gives default.
	/// </summary>
	public static T GetRandom<T>(this IList<T> list)
	{
		return list.Count == 0 ? default(T) : list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Fisher-Yates shuffle in place, drawn from the engine's Random.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}

	public static T Last<T>(this IList<T> list)
	{
		return list[list.Count - 1];
	}

	public static Vector3 WithZ(this Vector3 vector, float z)
	{
		return new Vector3(vector.x, vector.y, z);
	}

	public static void SetLayerRecursively(this GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		Transform transform = gameObject.transform;
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetLayerRecursively(layer);
		}
	}

	/// <summary>
	/// Shakes the local position around origin for duration seconds (a fiber step each frame): x and y
	/// swing frequency times a second, amplitude scaled by curve(t) (default fading 1 to 0), started at
	/// phase. Ends back at origin.
	/// </summary>
	public static IEnumerator ShakeLocalPosition(this Transform transform, Vector3 origin, AnimationCurve curve, float duration, float frequency, float amplitude, float phase)
	{
		float time = 0f;
		while (time < duration && transform != null)
		{
			float t = time / duration;
			float strength = amplitude * (curve != null ? curve.Evaluate(t) : 1f - t);
			float angle = phase + time * frequency * 2f * Mathf.PI;
			transform.localPosition = origin + new Vector3(Mathf.Sin(angle) * strength, Mathf.Cos(angle * 1.3f) * strength, 0f);
			yield return null;
			time += Time.deltaTime;
		}
		if (transform != null)
		{
			transform.localPosition = origin;
		}
	}

	/// <summary>
	/// English ordinal: 1 gives "1st", 2 "2nd", 3 "3rd", 11 "11th", 22 "22nd".
	/// </summary>
	public static string ToOrdinalAsString(this int number)
	{
		int lastTwo = System.Math.Abs(number) % 100;
		string suffix = "th";
		if (lastTwo < 11 || lastTwo > 13)
		{
			switch (lastTwo % 10)
			{
				case 1: suffix = "st"; break;
				case 2: suffix = "nd"; break;
				case 3: suffix = "rd"; break;
			}
		}
		return number.ToString(System.Globalization.CultureInfo.InvariantCulture) + suffix;
	}
}
