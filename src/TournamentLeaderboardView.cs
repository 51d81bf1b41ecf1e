/*
 * Fills the tournament leaderboard with one row per score in the cloud manager's sorted overall
 * list, finds the row owned by this device or user, and scrolls to it. ViewLoad hides the row
 * prefab and spinner and activates a pinned "my item" before the base ViewLoad runs UpdateTable,
 * which uses them. The pinned item repeats the player's row and is hidden when that row is built;
 * the base class then toggles it as the row's cell visibility changes. The subtitle shows the
 * current rank name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Fibers;
using VelviNia.Foundation;

public class TournamentLeaderboardView : TournamentLeaderboardViewBase
{
	[Header("View Specific Components")]
	[SerializeField]
	private UILabel subtitle;

	[SerializeField]
	private List<UIFontStyle> rankFontStyles;

	private TournamentLeaderboardItem myItem;

	private Fiber updateFiber = new Fiber();

	protected override void ViewLoad(object[] parameters)
	{
		// Hide prefab, because we don't want it in the list...
		elementPrefab.gameObject.SetActive(false);
		loadingSpinner.SetActive(false);

		myItem = myItemObjectInstantiator.GetInstance<TournamentLeaderboardItem>();
		myItem.gameObject.SetActive(true);

		base.ViewLoad(parameters);
	}

	protected override void ViewWillDisappear()
	{
		updateFiber.Terminate();
	}

	protected override void ViewWillAppear()
	{
		subtitle.text = ManagerRepository.Get<TournamentManager>().GetRankAsString(ManagerRepository.Get<TournamentManager>().GetCurrentRank()) + " Leaderboard";
	}

	protected override string GetTimeRemainingAsString ()
	{
		return ManagerRepository.Get<TournamentManager>().GetTimeRemainingForTournamentAsString();
	}

	protected override void UpdateTable()
	{
		itemList.DestroyAllContent();
		itemList.BeginAdding();

		// Definitions to keep track of focus area
		focusPosition = new Vector2(0, 0);
		focusSize = new Vector2(0, 0);

		// Cache scores
		List<TournamentCloudManager.Score> sortedOverallScores = ManagerRepository.Get<TournamentCloudManager>().SortedOverallScores;

		// Create list
        for (int i = 0; i < sortedOverallScores.Count; i++)
        {
            // Create element
            GameObject row = UnityEngine.Object.Instantiate(elementPrefab);
            row.SetActive(true);

			// Enroll in list
			itemList.AddToContent(row.GetComponent<UIElement>());

			// Init
			TournamentLeaderboardItem leaderboardItem = row.GetComponent<TournamentLeaderboardItem>();
			// Ranks are one-based: the score at index 0 is shown as rank 1.
			leaderboardItem.Init(i + 1, sortedOverallScores[i]);
			leaderboardItem.AppearInPanel();

			// Determine if this is mine - in which case handle accordingly
			bool mine = sortedOverallScores[i].IsOwnedByDeviceOrUser(cloudClient.HasValidDevice ? cloudClient.CachedDevice.CloudId : string.Empty, cloudClient.HasValidUser ? cloudClient.CachedMe.CloudId : string.Empty);
            if (mine)
            {
                // Generate focus area
                focusPosition = new Vector2(row.transform.localPosition.x, leaderboardItem.GetElementSize().y*i);
                focusSize = leaderboardItem.GetElementSize();
                myCellElement = leaderboardItem.GetComponent<UIElement>();

                // Add my item
                myItem.Init(i + 1, sortedOverallScores[i]);
                myItem.AppearInPanel();
                myItemObjectInstantiator.gameObject.SetActive(false);
            }
        }

		itemList.EndAdding();

        // Determine ("calculate") focus position
        itemList.SetScroll(new Vector2(0, -(itemList.TotalContentSize.y - (focusPosition.y - focusSize.y * 0.5f))));
    }
}
