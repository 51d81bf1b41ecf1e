/*
 * Sets "_timer" on every assigned water material each frame to real time since startup divided by
 * 20, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]

public class WaterUpdater : MonoBehaviour
{
	public Material[] waterMaterials;

	void LateUpdate () 
	{
		if (waterMaterials != null) 
		{
			foreach (Material mat in waterMaterials) 
			{
				if (mat != null) 
				{
					mat.SetFloat ("_timer", Time.realtimeSinceStartup/20f);
				}
			}
		}
	}
}
