using System.Collections.Generic;

/// <summary>
/// Level rush settings from the JSON key "LevelRushConfig": presents placed on the main map a
/// number of levels ahead of where the player stood when the rush began; reaching a present's
/// level wins its items.
/// </summary>
public class LevelRushConfig
{
	public LevelRushConfig()
	{
		LevelRequired = 10;
		LevelRushRewards = new List<Reward>();
	}

	[JsonSerializable("Enabled")]
	public bool Enabled { get; set; }

	/// <summary>
	/// Human number of the main level the player must have unlocked.
	/// </summary>
	[JsonSerializable("LevelRequired")]
	public int LevelRequired { get; set; }

	[JsonSerializable("LevelRushRewards", typeof(Reward))]
	public List<Reward> LevelRushRewards { get; set; }

	public class Reward
	{
		public Reward()
		{
			Items = new List<ItemAmount>();
		}

		/// <summary>
		/// Levels to complete after the rush began; the present sits on that level's dot.
		/// </summary>
		[JsonSerializable("LevelsToComplete")]
		public int LevelsToComplete { get; set; }

		/// <summary>
		/// Spine skin of the present; empty picks one from its position.
		/// </summary>
		[JsonSerializable("Skin")]
		public string Skin { get; set; }

		[JsonSerializable("Items", typeof(ItemAmount))]
		public List<ItemAmount> Items { get; set; }
	}
}
