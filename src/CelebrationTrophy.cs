/*
 * A celebration item that shows the player's current tournament rank medal.
 */
using UnityEngine;

public class CelebrationTrophy : CelebrationItem
{
	[SerializeField]
	public UISprite rankIcon;

	public override void Init(object[] parameters)
	{
		TournamentManager tournamentManager = VelviNia.Foundation.ManagerRepository.Get<TournamentManager>();
		rankIcon.SpriteName = tournamentManager.GetRankMedalSpriteName(tournamentManager.GetCurrentRank());
	}

	/// <summary>
	/// Writes a positive amount as a rank such as "#3". Zero or less leaves the label as it is.
	/// </summary>
	protected override void SetItemAmount(int amount)
	{
		if (itemAmount && amount > 0)
		{
			itemAmount.text = "#" + amount;
		}
	}
}
