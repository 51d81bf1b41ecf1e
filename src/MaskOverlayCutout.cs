using UnityEngine;

/// <summary>
/// One hole in the mask overlay, a rectangle or an oval of a given size around a target object.
/// </summary>
public class MaskOverlayCutout
{
	public GameObject Target { get; private set; }

	public Vector2 Size { get; private set; }

	public void SetRectFromGameobject(GameObject target, Vector2 size)
	{
		Target = target;
		Size = size;
	}

	public void SetOvalFromGameObject(GameObject target, Vector2 size)
	{
		Target = target;
		Size = size;
	}
}
