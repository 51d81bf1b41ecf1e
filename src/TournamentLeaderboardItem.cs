using System.Collections;
using Fibers;
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// One row (a list element) of the overall tournament leaderboard: placement, name, total score and the portrait
/// for players signed in with Facebook. The player's own row reads "You" when it has no name.
/// </summary>
public class TournamentLeaderboardItem : UIElement
{
	public UILabel rankLabel;
	public UILabel nameLabel;
	public UILabel scoreLabel;
	public UITextureQuad portraitQuad;
	public GameObject meRoot;

	private TournamentCloudManager.Score score;
	private Fiber portraitFiber;
	private bool portraitLoaded;

	public void Init(int rank, TournamentCloudManager.Score score)
	{
		this.score = score;
		portraitLoaded = false;

		CloudClient cloudClient = ManagerRepository.Get<CloudClient>();
		string deviceId = cloudClient.HasValidDevice ? cloudClient.CachedDevice.CloudId : string.Empty;
		string userId = cloudClient.HasValidUser ? cloudClient.CachedMe.CloudId : string.Empty;
		bool isMe = score.IsOwnedByDeviceOrUser(deviceId, userId);

		rankLabel.text = rank.ToString();
		nameLabel.text = isMe && string.IsNullOrEmpty(score.FirstName) ? L.Get("You") : score.FirstName;
		scoreLabel.text = L.FormatNumber(score.score);
		if (meRoot != null)
		{
			meRoot.SetActive(isMe);
		}
	}

	/// <summary>
	/// Loads the portrait the first time the row shows; rows without a Facebook id have none.
	/// </summary>
	public void AppearInPanel()
	{
		if (score == null || portraitLoaded || string.IsNullOrEmpty(score.facebookId))
		{
			return;
		}
		if (portraitFiber == null)
		{
			portraitFiber = new Fiber();
		}
		portraitFiber.Start(LoadPortrait());
	}

	private IEnumerator LoadPortrait()
	{
		yield return ManagerRepository.Get<FacebookClient>().LoadPortrait(score.facebookId, (error, texture) =>
		{
			if (error == null)
			{
				portraitLoaded = true;
				portraitQuad.SetTexture(texture);
			}
		});
	}

	private void OnDestroy()
	{
		if (portraitFiber != null)
		{
			portraitFiber.Terminate();
		}
	}
}
