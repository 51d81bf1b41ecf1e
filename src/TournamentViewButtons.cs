/*
 * Rewrites the countdown and lives labels every frame from TournamentManager and handles the taps
 * on the leaderboard, lives and exit buttons.
 */
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// Buttons over the tournament map: the countdown, tournament lives, leaderboard and exit to the
/// main map.
/// </summary>
public class TournamentViewButtons : UIView
{
	public UILabel countdown;
	public UILabel lives;

	private void Update()
	{
		TournamentManager tournamentManager = ManagerRepository.Get<TournamentManager>();
		countdown.text = tournamentManager.GetTimeRemainingForTournamentAsString();
		lives.text = tournamentManager.GetNumberOfLives().ToString();
	}

	private void LeaderboardClicked(UIEvent e)
	{
		// The leaderboard only opens once the tournament has been joined. Before that, the tap
		// does nothing.
		if (ManagerRepository.Get<TournamentCloudManager>().TournamentJoined)
		{
			UIViewManager.Instance.ShowView<TournamentLeaderboardView>();
		}
	}

	private void LivesClicked(UIEvent e)
	{
		// The lives tap only shows NoMoreLivesView when the lives count is zero or below. With
		// lives left, it is ignored.
		if (ManagerRepository.Get<TournamentManager>().GetNumberOfLives() <= 0)
		{
			UIViewManager.Instance.ShowView<NoMoreLivesView>(true);
		}
	}

	private void ExitButtonClicked(UIEvent e)
	{
		// The tournament flag is cleared before the transition to MapView starts.
		ManagerRepository.Get<TournamentManager>().PlayingTournamentLevel = false;
		TransitionAnimation.TransitionToView<MapView>();
	}
}
