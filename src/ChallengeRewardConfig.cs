/// <summary>
/// Reward of one challenge chest (Rank is the chest's 1-based position on the challenge map) and
/// how many players, the player included, must reach the chest before it opens.
/// </summary>
public class ChallengeRewardConfig
{
	[JsonSerializable("Rank")]
	public int Rank { get; set; }

	[JsonSerializable("RequiredPlayers")]
	public int RequiredPlayers { get; set; }

	[JsonSerializable("PiecePainter")]
	public int PiecePainter { get; set; }

	[JsonSerializable("PowerPieces")]
	public int PowerPieces { get; set; }

	[JsonSerializable("ExtraMoves")]
	public int ExtraMoves { get; set; }

	[JsonSerializable("ColorDestroyer")]
	public int ColorDestroyer { get; set; }

	[JsonSerializable("RadiusDestroyer")]
	public int RadiusDestroyer { get; set; }

	[JsonSerializable("TicketBronze")]
	public int TicketBronze { get; set; }

	[JsonSerializable("TicketSilver")]
	public int TicketSilver { get; set; }

	[JsonSerializable("TicketGold")]
	public int TicketGold { get; set; }
}
