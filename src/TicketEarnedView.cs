using UnityEngine;

/// <summary>
/// Shown when a ticket is won while tournaments are still locked (parameters[0] is the
/// TournamentRank of the ticket). Closes with 0.
/// </summary>
public class TicketEarnedView : UIView
{
	[SerializeField]
	private UISprite ticketIcon;

	[SerializeField]
	private UILabel description;

	protected override void ViewLoad(object[] parameters)
	{
		TournamentRank rank = parameters != null && parameters.Length > 0 ? (TournamentRank)parameters[0] : TournamentRank.Bronze;
		ticketIcon.SpriteName = "Ticket" + rank;
		description.text = string.Format(L.Get("You earned a tournament ticket! Reach level {0} to join the tournaments."), Synetro.ConfigurationManager.Get<TournamentConfig>().LevelNrRequiredForTournament);
	}

	private void DismissClicked(UIEvent e)
	{
		Close(0);
	}
}
