/*
 * Writes the rank's prizes from the tournament configuration into one label as a multi-line
 * string, one line per prize, with the placement first and then its items.
 */
using System.Collections.Generic;
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// Prizes of one tier (parameters[0] is the TournamentRank), one line per prize from
/// TournamentRankConfig. Closes with 0.
/// </summary>
public class TournamentInfoView : UIView
{
	[SerializeField]
	private UILabel title;

	[SerializeField]
	private UILabel prizes;

	protected override void ViewLoad(object[] parameters)
	{
		// Bronze is used when no parameter is given.
		TournamentRank rank = parameters != null && parameters.Length > 0 ? (TournamentRank)parameters[0] : TournamentRank.Bronze;
		TournamentManager tournamentManager = ManagerRepository.Get<TournamentManager>();
		title.text = string.Format(L.Get("{0} Tournament"), tournamentManager.GetRankAsString(rank));

		string text = string.Empty;
		TournamentRankConfig rankConfig = Synetro.ConfigurationManager.Get<TournamentConfig>().GetRankConfig(rank);
		// A rank with no configuration, or no prize list, leaves the label empty.
		if (rankConfig != null && rankConfig.Prizes != null)
		{
			foreach (TournamentPrizeConfig prize in rankConfig.Prizes)
			{
				// A range is printed as "4-10" and a single placement as "4".
				string place = prize.FromPlacement == prize.ToPlacement ? prize.FromPlacement.ToString() : prize.FromPlacement + "-" + prize.ToPlacement;
				List<string> items = new List<string>();
				foreach (ItemAmount item in prize.Items)
				{
					// Each item is written as its amount, a space, then its ItemId. The items are
					// joined with ", ".
					items.Add(item.Amount + " " + item.ItemId);
				}
				// Every line ends with a newline, including the last one.
				text += place + ": " + string.Join(", ", items.ToArray()) + "\n";
			}
		}
		prizes.text = text;
	}

	private void DismissClicked(UIEvent e)
	{
		Close(0);
	}
}
