using System.Collections;
using Synetro;
using VelviNia.FeatureManager;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;

/// <summary>
/// The social challenge as a timed feature: it runs while the configuration makes it available
/// and offers itself on the main map.
/// </summary>
public class SocialChallengeManager : ChallengeManagerBase, MapPopupManager.IMapPopup
{
	public const string FEATURE_TYPE = "SocialChallenge";

	private bool offerShown;

	public SocialChallengeManager(CloudClient cloudClient, ConfigurationManager configurationManager)
		: base(FEATURE_TYPE, cloudClient, configurationManager)
	{
		MapPopupManager.Instance.RegisterPopupObject(this);
	}

	#region Feature handler
	/// <summary>
	/// The challenge runs while it is available in the configuration and the player has reached its
	/// level.
	/// </summary>
	public override bool CanActivateFeature(global::FeatureManager.FeatureScheduleInfo feature)
	{
		return Config.IsAvailable && MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber() >= Config.LevelNrRequiredForChallenge;
	}
	#endregion

	#region MapPopup
	/// <summary>
	/// While the challenge runs, the main map offers it once a session.
	/// </summary>
	public void TryShowPopup(int unlockedLevelIndex, MapPopupManager.PopupFlow popupFlow)
	{
		if (!offerShown && SecondsLeft > 0 && MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber() >= Config.LevelNrRequiredForChallenge)
		{
			popupFlow.AddPopup(ShowStartPopup());
		}
	}

	private IEnumerator ShowStartPopup()
	{
		offerShown = true;
		var vs = UIViewManager.Instance.ShowView<MessageBoxView>(L.Get("Challenge"), L.Get("A challenge has begun! Win its levels with other players to open the chests."), L.Get("Play"), L.Get("Later"));
		yield return vs.WaitForClose();
		if (vs.ClosingResult == MessageBoxView.Result.Yes)
		{
			TransitionAnimation.TransitionToView<ChallengeMapView>();
		}
	}
	#endregion
}
