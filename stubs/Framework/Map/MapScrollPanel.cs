// Replacement for the maker's map streaming library (VelviNia.MapStreaming): the scrolling panel that holds a map's dots.
using UnityEngine;

public class MapScrollPanel : MonoBehaviour
{
	Transform scrollRoot;

	/// <summary>
	/// Parent of the dots and avatars; moving it scrolls the map.
	/// </summary>
	public Transform ScrollRoot
	{
		get
		{
			if (scrollRoot == null)
			{
				GameObject root = new GameObject("ScrollRoot");
				root.transform.SetParent(transform, false);
				scrollRoot = root.transform;
			}
			return scrollRoot;
		}
	}

	public Vector2 Scroll
	{
		get
		{
			Vector3 position = ScrollRoot.localPosition;
			return new Vector2(position.x, position.y);
		}
	}

	public void SetScroll(Vector2 scroll)
	{
		ScrollRoot.localPosition = new Vector3(scroll.x, scroll.y, ScrollRoot.localPosition.z);
	}
}
