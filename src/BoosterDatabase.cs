using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Icon and name of each start booster, read through Database.BoosterDatabase. A booster with no
/// entry uses the sprite named "Booster" plus its type name.
/// </summary>
public class BoosterDatabase : ScriptableObject
{
	[Serializable]
	public class StartBoosterInfo
	{
		public StartBoosterType type;
		public string spriteName;
		public string displayName;
	}

	public List<StartBoosterInfo> startBoosters = new List<StartBoosterInfo>();

	public StartBoosterInfo GetStartBoosterInfo(StartBoosterType type)
	{
		for (int i = 0; i < startBoosters.Count; i++)
		{
			if (startBoosters[i] != null && startBoosters[i].type == type)
			{
				return startBoosters[i];
			}
		}
		var info = new StartBoosterInfo { type = type, spriteName = "Booster" + type, displayName = type.ToString() };
		startBoosters.Add(info);
		return info;
	}
}
