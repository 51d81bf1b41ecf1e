using System.Collections;
using Synetro;
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// Map of the social challenge: its levels and chests, progress from ChallengeManagerBase. On
/// opening it reads the player's entry from the server and offers to send a completion the server
/// did not get. A level dot starts ChallengeLevelGameFlow, a chest dot opens ChallengeChestView.
/// </summary>
public class ChallengeMapView : MapViewBase
{
	protected override IEnumerator StartupSequence()
	{
		ChallengeManagerBase manager = ChallengeManagerBase.Instance;
		manager.PlayingChallengeLevel = true;

		yield return manager.UpdateStatus(null);

		if (manager.GetPersistedUnsubmittedLevelCompleted() != -1)
		{
			yield return UpdateAfterClose(UIViewManager.Instance.ShowView<ChallengeSubmitLevelCompletedView>());
		}

		yield return AnimatePlayerAvatarIfProgress();

		if (levelToShowAtStartup.IsValid)
		{
			TryShowLevelStartView(levelToShowAtStartup.Index);
			levelToShowAtStartup = LevelProxy.Invalid;
		}
	}

	/// <summary>
	/// Once a chest view or a submit closes, the dots and the timer show what it sent to the server.
	/// </summary>
	IEnumerator UpdateAfterClose(UIViewManager.UIViewState view)
	{
		yield return view.WaitForClose();
		UpdateAll();
		ChallengeMapViewButtons buttons = ButtonView.View as ChallengeMapViewButtons;
		if (buttons != null)
		{
			buttons.CheckForChallengeCompleted();
		}
	}

	IEnumerator AnimatePlayerAvatarIfProgress()
	{
		if (didProgress && levelToFocus.IsValid)
		{
			yield return MovePlayerAvatar(levelToFocus.PreviousLevel, levelToFocus);
		}
	}

	protected override bool LastPlayedLevelBelongsToCurrentMap()
	{
		return lastLevelPlayedType == GameFlow.LevelType.Challenge.ToString();
	}

	protected override MapStreamer.IDataProvider GetMapStreamerDataProvider
	{
		get { return null; }
	}

	protected override void SubscribeToFriendsAndSettingsSynced(System.Action callback)
	{
	}

	protected override void UnsubscribeToFriendsAndSettingsSynced(System.Action callback)
	{
	}

	protected override void SubscribeToVIPStateChange(System.Action<bool> callback)
	{
	}

	protected override void UnsubscribeToVIPStateChange(System.Action<bool> callback)
	{
	}

	protected override UIViewManager.UIViewState ShowNoMoreLivesView()
	{
		return UIViewManager.Instance.ShowView<NoMoreLivesView>();
	}

	/// <summary>
	/// A chest shows its rewards and lets the player claim it; an open level starts.
	/// </summary>
	protected override void HandleScrollPanelClicked(MapDotBase mapDot)
	{
		ChallengeGateDot gateDot = mapDot as ChallengeGateDot;
		if (gateDot != null)
		{
			FiberCtrl.Pool.Run(UpdateAfterClose(UIViewManager.Instance.ShowView<ChallengeChestView>(gateDot.GetChestInformation())), bucket: false);
			return;
		}
		ChallengeLevelDot levelDot = mapDot as ChallengeLevelDot;
		if (levelDot != null && levelDot.IsUnlocked)
		{
			TryShowLevelStartView(levelDot.DotId);
		}
	}

	protected override void OnAndroidBackButton()
	{
		ChallengeManagerBase.Instance.PlayingChallengeLevel = false;
		UIViewManager.Instance.FadeAndSwitchView<MapView>();
	}

	protected override void OnApplicationWillEnterForeground()
	{
	}

	protected override MapAvatarController.IDataRetriever GetMapAvatarDataRetriever()
	{
		return new MapAvatarDataRetriever(this, ManagerRepository.Get<CloudClient>(), ManagerRepository.Get<VipManager>());
	}

	protected override UIViewManager.UIViewState ShowMapButtonView()
	{
		return UIViewManager.Instance.ShowView<ChallengeMapViewButtons>();
	}

	protected override LevelProxy FarthestCompletedLevel
	{
		get { return Database.ChallengeLevels.GetLevel(ChallengeManagerBase.Instance.PublicState.UserEntry.HighestLevelCompleted); }
	}

	protected override LevelProxy FarthestUnlockedLevel
	{
		get { return Database.ChallengeLevels.GetLevel(FarthestUnlockedDot); }
	}

	/// <summary>
	/// The dot after the one of the farthest completed level (chests are dots too), the dot a won level's map walks
	/// to; the first dot before any level is completed.
	/// </summary>
	static int FarthestUnlockedDot
	{
		get
		{
			int completed = ChallengeManagerBase.Instance.PublicState.UserEntry.HighestLevelCompleted;
			int last = Database.ChallengeLevels.NumberOfAvailableLevels - 1;
			for (int dot = 0; dot < last; dot++)
			{
				GateMetaData gate = Database.ChallengeLevels.GetLevel(dot).LevelMetaData as GateMetaData;
				if (gate != null && gate.gateIndex == completed)
				{
					return dot + 1;
				}
			}
			return completed < 0 ? 0 : Mathf.Max(0, last);
		}
	}

	/// <summary>
	/// With no lives left the out of lives flow runs instead of the level.
	/// </summary>
	void TryShowLevelStartView(int dotId)
	{
		if (ManagerRepository.Get<UserSettingsManager>().Lives <= 0)
		{
			FiberCtrl.Pool.Run(HandleOutOfLives(), bucket: false);
			return;
		}
		LevelProxy levelProxy = Database.ChallengeLevels.GetChallengeLevel(dotId);
		GameFlow.StartNewGameFlow(new GameFlow.LevelFlowParameters
		{
			levelProxy = levelProxy,
			levelIndex = dotId,
			levelType = GameFlow.LevelType.Challenge,
			titleText = string.Format(L.Get("Challenge Level {0}"), dotId + 1)
		});
	}

	protected class MapAvatarDataRetriever : Synetro.MapAvatarDataProvider, MapAvatarController.IDataRetriever, MapAvatar.IDataRetriever
	{
		readonly MapViewBase mapViewBase;

		public MapAvatarDataRetriever(MapViewBase mapViewBase, CloudClient cloudClient, VipManager vipManager) : base(cloudClient, vipManager)
		{
			this.mapViewBase = mapViewBase;
		}

		public Transform GetAvatarRoot
		{
			get { return mapViewBase.ScrollPanel.ScrollRoot; }
		}

		public int GetFarthestUnlockedLevel
		{
			get { return FarthestUnlockedDot; }
		}

		public bool CanShowOtherAvatars
		{
			get { return false; }
		}

		public AnimationCurve GetMovementCurve
		{
			get { return Database.Curves.MapAvatarMovementCurve; }
		}

		public System.Collections.Generic.List<MapAvatarController.IAvatarsInfoProvider> GetAvatarsList
		{
			get { return null; }
		}

		public Vector3 GetDotPosition(int dotIndex)
		{
			Vector3 position;
			if (mapViewBase.mapStreamer.TryGetDotPosition(dotIndex, out position))
			{
				return position;
			}
			return new Vector3(0f, 0f, -9999f);
		}
	}
}
