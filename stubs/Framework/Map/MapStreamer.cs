// Replacement for the maker's map streaming library (VelviNia.MapStreaming): places a map's dots (through its builder) and scrolls to them.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds one dot spot (MapInstantiator) per level upwards from the bottom of the map, up to the
/// data provider's last available level, and keeps the dots by level id.
/// </summary>
public class MapStreamer : MonoBehaviour
{
	public interface IDataProvider
	{
		/// <summary>
		/// The last level index the map may show.
		/// </summary>
		int MaxAvailableLevel { get; }
	}

	/// <summary>
	/// The most dots a map places without a data provider.
	/// </summary>
	public const int MaxDots = 500;

	MapScrollPanel scrollPanel;

	readonly List<MapDotBase> dots = new List<MapDotBase>();

	public MapSettings Settings { get; private set; }

	/// <summary>
	/// Called with the dot the player tapped.
	/// </summary>
	public Action<MapDotBase> OnDotClicked;

	public MapScrollPanel ScrollPanel
	{
		get
		{
			if (scrollPanel == null)
			{
				GameObject panel = new GameObject("ScrollPanel");
				panel.transform.SetParent(transform, false);
				scrollPanel = panel.AddComponent<MapScrollPanel>();
			}
			return scrollPanel;
		}
	}

	/// <summary>
	/// Removes the old dots and places the new ones.
	/// </summary>
	public void Build(MapSettings settings, IDataProvider dataProvider)
	{
		Clear();
		Settings = settings;
		MapBuilderBase builder = settings.mapBuilder;
		if (builder == null)
		{
			builder = gameObject.GetComponent<MapBuilderBase>() ?? gameObject.AddComponent<MapBuilderBase>();
		}
		// The builder ends the map (returns false) after the last level; the data provider may end it earlier.
		int limit = dataProvider != null ? dataProvider.MaxAvailableLevel + 1 : MaxDots;
		for (int dotIndex = 0; dotIndex < limit; dotIndex++)
		{
			GameObject spot = new GameObject("Dot" + dotIndex);
			spot.transform.SetParent(ScrollPanel.ScrollRoot, false);
			spot.transform.localPosition = new Vector3(0f, dotIndex * settings.dotSpacing, 0f);
			MapInstantiator instantiator = spot.AddComponent<MapInstantiator>();
			if (!builder.BuildDot(instantiator, dotIndex, settings))
			{
				Destroy(spot);
				break;
			}
			MapDotBase dot = instantiator.Instance != null ? instantiator.Instance.GetComponent<MapDotBase>() : null;
			if (dot != null)
			{
				dot.Streamer = this;
				dot.Initialize();
				dots.Add(dot);
				// The spot is the dot's button: tapping "Dot3" taps level 3's dot.
				UIButton button = spot.AddComponent<UIButton>();
				button.receiver = gameObject;
				button.methodName = "OnDotButton";
				button.payload = dotIndex;
			}
		}
	}

	public void Clear()
	{
		foreach (MapDotBase dot in dots)
		{
			if (dot != null)
			{
				Destroy(dot.transform.parent != null ? dot.transform.parent.gameObject : dot.gameObject);
			}
		}
		dots.Clear();
	}

	public MapDotBase GetDot(int levelId)
	{
		foreach (MapDotBase dot in dots)
		{
			if (dot != null && dot.LevelId == levelId)
			{
				return dot;
			}
		}
		return null;
	}

	public bool TryGetDotPosition(int dotIndex, out Vector3 position)
	{
		MapDotBase dot = GetDot(dotIndex);
		if (dot == null)
		{
			position = Vector3.zero;
			return false;
		}
		position = dot.transform.position;
		return true;
	}

	/// <summary>
	/// Scrolls so that the level's dot sits in the middle of the view.
	/// </summary>
	public void FocusCameraOnLevel(int levelIndex)
	{
		ScrollPanel.SetScroll(GetScrollForLevel(levelIndex));
	}

	public Vector2 GetScrollForLevel(int levelIndex)
	{
		float spacing = Settings != null ? Settings.dotSpacing : 120f;
		return new Vector2(0f, -Mathf.Max(0, levelIndex) * spacing);
	}

	public void UpdateDots()
	{
		foreach (MapDotBase dot in dots)
		{
			if (dot != null)
			{
				dot.UpdateUI();
			}
		}
	}

	void OnDotButton(UIEvent e)
	{
		MapDotBase dot = e.payload != null ? GetDot(System.Convert.ToInt32(e.payload)) : null;
		if (dot != null)
		{
			DotClicked(dot);
		}
	}

	public void DotClicked(MapDotBase dot)
	{
		if (OnDotClicked != null)
		{
			OnDotClicked(dot);
		}
	}
}
