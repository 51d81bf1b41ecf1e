using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// Tells which main level opens a locked tier (parameters[0] is the TournamentRank). Closes with 0.
/// </summary>
public class TournamentLockedView : UIView
{
	[SerializeField]
	private UILabel description;

	protected override void ViewLoad(object[] parameters)
	{
		TournamentRank rank = parameters != null && parameters.Length > 0 ? (TournamentRank)parameters[0] : TournamentRank.Bronze;
		int levelRequired = Synetro.ConfigurationManager.Get<TournamentConfig>().GetLevelNrRequiredForRank(rank);
		description.text = string.Format(L.Get("Reach level {0} to unlock the {1} tournament!"), levelRequired, ManagerRepository.Get<TournamentManager>().GetRankAsString(rank));
	}

	private void DismissClicked(UIEvent e)
	{
		Close(0);
	}
}
