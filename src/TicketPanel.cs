using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// The player's tickets of each tier on the tournament select screen, the selected tier's ticket
/// highlighted.
/// </summary>
public class TicketPanel : MonoBehaviour
{
	public UILabel bronzeCount;
	public UILabel silverCount;
	public UILabel goldCount;
	public Transform bronzeTicket;
	public Transform silverTicket;
	public Transform goldTicket;

	private TournamentRank selectedRank = TournamentRank.Bronze;

	public void Init(TournamentRank rank)
	{
		selectedRank = rank;
		TournamentManager tournamentManager = ManagerRepository.Get<TournamentManager>();
		bronzeCount.text = tournamentManager.BronzeTickets.ToString();
		silverCount.text = tournamentManager.SilverTickets.ToString();
		goldCount.text = tournamentManager.GoldTickets.ToString();
		bronzeTicket.localScale = selectedRank == TournamentRank.Bronze ? Vector3.one * 1.2f : Vector3.one;
		silverTicket.localScale = selectedRank == TournamentRank.Silver ? Vector3.one * 1.2f : Vector3.one;
		goldTicket.localScale = selectedRank == TournamentRank.Gold ? Vector3.one * 1.2f : Vector3.one;
	}

	/// <summary>
	/// World position of the tier's ticket, where the join animation starts.
	/// </summary>
	public Vector3 GetTicketPositionForRank(TournamentRank rank)
	{
		switch (rank)
		{
		case TournamentRank.Silver:
			return silverTicket.position;
		case TournamentRank.Gold:
			return goldTicket.position;
		default:
			return bronzeTicket.position;
		}
	}
}
