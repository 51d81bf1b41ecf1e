// Replacement for the maker's map library: a level's dot on a map, with its number, lock state and stars.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads its level from the map's level database: unlocked when it is the first, when it is
/// completed or when the one before it is; its label shows the number and the stars
/// ("Level 3 **-", "Level 4 locked").
/// </summary>
public class LevelDot : MapDotBase
{
	public UILabel label;

	public List<GameObject> StarsEmpty = new List<GameObject>();

	public List<GameObject> StarsActive = new List<GameObject>();

	int levelId;

	public override int LevelId
	{
		get { return levelId; }
		set
		{
			levelId = value;
			UpdateUI();
		}
	}

	public LevelProxy Level
	{
		get
		{
			LevelDatabase database = Streamer != null && Streamer.Settings != null ? Streamer.Settings.levelDatabase : null;
			return database != null ? database.GetLevel(levelId) : LevelProxy.Invalid;
		}
	}

	public override bool IsCompleted
	{
		get { return Level.IsCompleted; }
	}

	public override bool IsUnlocked
	{
		get
		{
			LevelProxy level = Level;
			if (!level.IsValid)
			{
				return false;
			}
			return levelId == 0 || level.IsCompleted || level.PreviousLevel.IsCompleted;
		}
	}

	public override void Initialize()
	{
		UpdateUI();
	}

	public override void UpdateUI()
	{
		EnsureStars();
		LevelProxy level = Level;
		if (!level.IsValid)
		{
			return;
		}
		int stars = level.Stars;
		for (int i = 0; i < 3; i++)
		{
			StarsEmpty[i].SetActive(i >= stars);
			StarsActive[i].SetActive(i < stars);
		}
		if (label == null)
		{
			GameObject labelObject = new GameObject("Label");
			labelObject.transform.SetParent(transform, false);
			label = labelObject.AddComponent<UILabel>();
		}
		label.gameObject.SetActive(true);
		label.name = "Dot" + levelId;
		string title = level.IsGate() ? "Gate" : "Level " + level.DisplayName;
		if (!IsUnlocked)
		{
			label.text = title + " locked";
		}
		else if (level.IsGate())
		{
			label.text = title + (level.IsCompleted ? " open" : " closed");
		}
		else
		{
			label.text = title + " " + new string('*', stars) + new string('-', 3 - stars);
		}
	}

	public void ShowEmptyStar(int index)
	{
		EnsureStars();
		StarsEmpty[index].SetActive(true);
		StarsActive[index].SetActive(false);
	}

	public void ActiveStar(int index)
	{
		EnsureStars();
		StarsEmpty[index].SetActive(false);
		StarsActive[index].SetActive(true);
	}

	void EnsureStars()
	{
		while (StarsEmpty.Count < 3)
		{
			StarsEmpty.Add(NewStar("StarEmpty" + StarsEmpty.Count));
		}
		while (StarsActive.Count < 3)
		{
			StarsActive.Add(NewStar("Star" + StarsActive.Count));
		}
	}

	GameObject NewStar(string starName)
	{
		GameObject star = new GameObject(starName);
		star.transform.SetParent(transform, false);
		star.SetActive(false);
		return star;
	}
}
