/// <summary>
/// Tournament tier, also the ticket kind. The names are read as text too: "Ticket" + rank gives the
/// ticket sprite and item id, "Tournament" + rank the font style.
/// </summary>
public enum TournamentRank
{
	None,
	Bronze,
	Silver,
	Gold
}
