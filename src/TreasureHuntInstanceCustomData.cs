/// <summary>
/// What one treasure hunt instance keeps for the player, saved with the activated feature: the
/// farthest hunt level won, whether the start popup was shown and whether the chest was claimed.
/// </summary>
public class TreasureHuntInstanceCustomData
{
	public TreasureHuntInstanceCustomData()
	{
		farthestCompletedLevel = -1;
	}

	[JsonSerializable("fcl")]
	public int farthestCompletedLevel { get; set; }

	[JsonSerializable("ss")]
	public bool startShown { get; set; }

	[JsonSerializable("rc")]
	public bool rewardClaimed { get; set; }
}
