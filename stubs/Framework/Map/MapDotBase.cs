// Replacement for the maker's map streaming library (VelviNia.MapStreaming): a dot on a map, standing for one level.
using UnityEngine;

public abstract class MapDotBase : MonoBehaviour
{
	public abstract int LevelId { get; set; }

	public abstract bool IsUnlocked { get; }

	public abstract bool IsCompleted { get; }

	/// <summary>
	/// The map streamer that placed the dot (null for a dot outside a map).
	/// </summary>
	public MapStreamer Streamer { get; set; }

	public virtual void Initialize()
	{
	}

	public virtual void UpdateUI()
	{
	}

	/// <summary>
	/// The dot's button; a dot without one gets it.
	/// </summary>
	protected UIButton GetButton()
	{
		UIButton button = GetComponent<UIButton>();
		if (button == null)
		{
			button = gameObject.AddComponent<UIButton>();
		}
		return button;
	}

	/// <summary>
	/// A tap on the dot: the map it belongs to handles it.
	/// </summary>
	public void Clicked()
	{
		if (Streamer != null)
		{
			Streamer.DotClicked(this);
		}
	}

	protected void OnClick(UIEvent e)
	{
		Clicked();
	}
}
