using System.Collections.Generic;

/// <summary>
/// Daily quest settings from the JSON key "DailyQuestConfig". DayItems must hold one entry for
/// each of the 25 days, or the feature stays off.
/// </summary>
public class DailyQuestConfig
{
	public DailyQuestConfig()
	{
		InUse = false;
		LevelRequiredForDailyQuests = 15;
		DailyQuestSkipPrice = 50;
		DayItems = new List<DailyQuestInfo>();
	}

	[JsonSerializable("InUse")]
	public bool InUse { get; set; }

	/// <summary>
	/// Main level index that must be passed before the quests open.
	/// </summary>
	[JsonSerializable("LevelRequiredForDailyQuests")]
	public int LevelRequiredForDailyQuests { get; set; }

	/// <summary>
	/// Coins for skipping a quest or the wait for the next day.
	/// </summary>
	[JsonSerializable("DailyQuestSkipPrice")]
	public int DailyQuestSkipPrice { get; set; }

	[JsonSerializable("DayItems", typeof(DailyQuestInfo))]
	public List<DailyQuestInfo> DayItems { get; set; }
}
