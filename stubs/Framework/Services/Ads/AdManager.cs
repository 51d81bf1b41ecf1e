// Stand-in for the maker's ad manager (AdManager): no banner is ever shown; an interstitial the game asks for is reported shown (nothing is drawn) and counted; a rewarded video is always ready and reports it was watched to its end.
using System;
using System.Collections;
using UnityEngine;
using VelviNia.PuzzleGame.MainLevels;

public class AdManager : AdManagerBase
{
	private const string PrefsTotalInterstitialsShown = "AdManagerTotalInterstitialsShown";

	/// <summary>
	/// True after a video was asked for at a level start (it loads at once).
	/// </summary>
	public bool IsFreeBoostVideoLoaded { get; private set; }

	/// <summary>
	/// Interstitials ever shown to this player (kept in the prefs).
	/// </summary>
	public int PersistedTotalInterstitialsShown
	{
		get { return SynetroPlayerPrefs.GetInt(PrefsTotalInterstitialsShown, 0); }
	}

	public void InitializeIfEnabled()
	{
	}

	public void RequestBannerAd()
	{
	}

	/// <summary>
	/// No banner is shown.
	/// </summary>
	public void ShowBannerAd()
	{
	}

	public IEnumerator ShowStartSessionInterstitial()
	{
		return ShowInterstitial("start session");
	}

	public void RequestSceneTransitionInterstitial()
	{
	}

	public IEnumerator ShowSceneTransitionInterstitial()
	{
		return ShowInterstitial("scene transition");
	}

	/// <summary>
	/// Unless the game says ads are off, the interstitial is "shown": nothing is drawn, it is printed
	/// and added to the total shown, as the ads library counts it.
	/// </summary>
	private IEnumerator ShowInterstitial(string placement)
	{
		if (!AreAdsDisabled)
		{
			SynetroPlayerPrefs.SetInt(PrefsTotalInterstitialsShown, PersistedTotalInterstitialsShown + 1);
			Debug.Log("Ads stand-in: " + placement + " interstitial shown (" + PersistedTotalInterstitialsShown + " in all)");
		}
		yield break;
	}

	/// <summary>
	/// Waits while an interstitial is on screen: none stays on screen here.
	/// </summary>
	public IEnumerator WaitForInterstitialShowing()
	{
		yield break;
	}

	public void RequestFreeBoostVideoForLevel()
	{
		IsFreeBoostVideoLoaded = true;
	}

	/// <summary>
	/// The free-booster video is offered when the settings allow it, the player has reached the
	/// settings' level, and a video was asked for.
	/// </summary>
	public bool IsFreeBoostVideoEnabledForLevel()
	{
		AdConfig config = ActiveConfiguration;
		if (!config.FreeBoostVideoEnabled || AreAdsDisabled || !IsFreeBoostVideoLoaded)
		{
			return false;
		}
		MainProgressionManager progression = MainProgressionManager.Instance;
		return progression == null || progression.GetFarthestUnlockedLevelHumanNumber() >= config.FreeBoostVideoLevelRequired;
	}

	/// <summary>
	/// "Plays" a rewarded video: nothing is shown; one frame later the callback hears it was watched
	/// to its end.
	/// </summary>
	public IEnumerator ShowRewardedVideo(Action<bool> videoCompleted)
	{
		yield return null;
		IsFreeBoostVideoLoaded = false;
		Debug.Log("Ads stand-in: rewarded video watched to its end");
		if (videoCompleted != null)
		{
			videoCompleted(true);
		}
	}
}
