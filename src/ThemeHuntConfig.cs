using System.Collections.Generic;

/// <summary>
/// Theme hunt settings from the JSON key "ThemeHuntConfig": while the "ThemeHunt" feature runs,
/// each main level won finds one hidden item; finding all TotalItems wins the rewards.
/// </summary>
public class ThemeHuntConfig
{
	public ThemeHuntConfig()
	{
		LevelRequired = 10;
		TotalItems = 5;
		Rewards = new List<ItemAmount>();
	}

	[JsonSerializable("Enabled")]
	public bool Enabled { get; set; }

	/// <summary>
	/// Human number of the main level the player must have unlocked.
	/// </summary>
	[JsonSerializable("LevelRequired")]
	public int LevelRequired { get; set; }

	[JsonSerializable("TotalItems")]
	public int TotalItems { get; set; }

	[JsonSerializable("Rewards", typeof(ItemAmount))]
	public List<ItemAmount> Rewards { get; set; }
}
