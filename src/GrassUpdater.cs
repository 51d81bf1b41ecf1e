using UnityEngine;

/// <summary>
/// Drives the sway of the board's grass: while running it writes the elapsed time into the grass
/// materials' "_timer" value every frame, as WaterUpdater does for water.
/// </summary>
public class GrassUpdater : MonoBehaviour
{
	private static GrassUpdater instance;

	public static Material[] grassMaterials = new Material[0];

	public static void StartUpdate()
	{
		if (instance != null)
		{
			return;
		}
		instance = new GameObject("GrassUpdater").AddComponent<GrassUpdater>();
	}

	public static void StopUpdating()
	{
		if (instance != null)
		{
			Destroy(instance.gameObject);
			instance = null;
		}
	}

	void LateUpdate()
	{
		for (int i = 0; i < grassMaterials.Length; i++)
		{
			if (grassMaterials[i] != null)
			{
				grassMaterials[i].SetFloat("_timer", Time.time);
			}
		}
	}
}
