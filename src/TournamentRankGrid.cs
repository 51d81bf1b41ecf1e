using System;
using UnityEngine;

/// <summary>
/// The three tier buttons of the tournament select screen. A click hands the tier to the select
/// view's callback, which decides whether it can be picked; locked tiers show their lock.
/// </summary>
public class TournamentRankGrid : MonoBehaviour
{
	public GameObject bronzeLock;
	public GameObject silverLock;
	public GameObject goldLock;

	private Action<TournamentRank> rankSelected;

	/// <summary>
	/// The initially selected tier is handed to the callback at once, so the screen shows it.
	/// </summary>
	public void Init(Action<TournamentRank> rankSelected, TournamentRank selectedRank, Func<TournamentRank, bool> isRankUnlocked)
	{
		this.rankSelected = rankSelected;
		bronzeLock.SetActive(!isRankUnlocked(TournamentRank.Bronze));
		silverLock.SetActive(!isRankUnlocked(TournamentRank.Silver));
		goldLock.SetActive(!isRankUnlocked(TournamentRank.Gold));
		Select(selectedRank);
	}

	public void Select(TournamentRank rank)
	{
		if (rankSelected != null && rank != TournamentRank.None)
		{
			rankSelected(rank);
		}
	}

	private void BronzeClicked(UIEvent e)
	{
		Select(TournamentRank.Bronze);
	}

	private void SilverClicked(UIEvent e)
	{
		Select(TournamentRank.Silver);
	}

	private void GoldClicked(UIEvent e)
	{
		Select(TournamentRank.Gold);
	}
}
