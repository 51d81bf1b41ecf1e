/*
 * Runs the map screen for the treasure hunt feature on top of MapViewBase. It reads progress,
 * remaining time and reward state from the TreasureHuntManager that FeatureManager returns. On
 * startup it plays menu music and moves the avatar if the player progressed. It then opens the
 * start view for a pending playable level, or claims the reward once when the pending level is a
 * reward level, and finally checks whether the feature should end. The same end check runs again
 * when the app returns to the foreground, on the startup fiber. Level starts go through a lives
 * check and the shared GameFlow.
 */
using System;
using System.Collections;
using Fibers;
using VelviNia.FeatureManager;
using VelviNia.FeatureManager.DataClasses;
using VelviNia.Foundation;
using ElraTro.Audio;
using VelviNia.PuzzleGames.GameFlow;
using VelviNia.PuzzleGames.Gameplay;
using VelviNia.PuzzleGames.UserInterface;
using VelviNia.PuzzleGames.UserInterface.Maps;
using UnityEngine;

public class TreasureHuntMapView : MapViewBase
{
    /// <summary>
    /// Looked up on every access rather than cached, so each use sees the handler FeatureManager
    /// currently returns.
    /// </summary>
    private TreasureHuntManager Manager
    {
        get
        {
            return FeatureManager.GetFeatureHandler<TreasureHuntManager>();
        }
    }

    /// <summary>
    /// Per-instance saved data; its rewardClaimed flag keeps the reward from being claimed twice
    /// and is one of the conditions ShouldEndFeature checks.
    /// </summary>
    private TreasureHuntInstanceCustomData CustomData
    {
        get
        {
            return Manager.GetFeatureInstanceCustomData<TreasureHuntInstanceCustomData, TreasureHuntMetaData, FeatureTypeCustomData>();
        }
    }

    #region Overriden members from MapViewBase
    protected override LevelDatabaseCollection LevelDatabaseCollection { get { return ManagerRepository.Get<LevelDatabaseCollection>(); } }
    protected override MapStreamerCollection MapStreamerCollection { get { return ManagerRepository.Get<MapStreamerCollection>(); } }

    protected override IEnumerator StartupSequence()
    {
        ManagerRepository.Get<GameMusicManager>().SetBackgroundMusic(Database.Sounds.MenuMusic);
        yield return TransitionAnimation.AnimateOut(true);
        yield return AnimatePlayerAvatarIfProgress();

        // A level counts as a reward when its asset is a RewardLevelAsset; an invalid proxy is
        // never a reward.
        bool isReward = levelToShowAtStartup.IsValid && levelToShowAtStartup.LevelAsset is RewardLevelAsset;
        int secondsLeft = Manager.SecondsLeft;

        // Only a playable level with time still left opens a start view, and the proxy is cleared
        // afterwards so a later pass does not show it again.
        if(levelToShowAtStartup.IsValid && !isReward && secondsLeft > 0)
        {
            // TryShowLevelStartView may or may not show an out of lives view..
            TryShowLevelStartView(levelToShowAtStartup);
            levelToShowAtStartup = LevelProxy.Invalid;
        }
        else if(isReward && !CustomData.rewardClaimed)
        {
            // The flag is set and saved before the claim coroutine runs, so the reward branch is
            // not taken again on a later startup even if the claim is interrupted.
            CustomData.rewardClaimed = true;
            Manager.Save();
            yield return Manager.ClaimReward();
        }

        // Runs after either branch, and also when neither applied.
        yield return TryEnd();
    }

    private IEnumerator TryEnd()
    {
        if(ShouldEndFeature())
        {
            // Deactivates first, then waits for the ended view before leaving for the main
            // MapView.
            FeatureManager.Instance.DeactivateFeature(Manager);
            yield return Manager.provider.ShowFeatureEndedView();
            TransitionAnimation.TransitionToView<MapView>();
        }
    }

    private bool ShouldEndFeature()
    {
        // All four must hold: with SecondsLeft 0, rewardClaimed false and an active feature the
        // hunt ends, while a claimed reward keeps it from ending here even after time is up.
        return CustomData != null && !CustomData.rewardClaimed && Manager.SecondsLeft <= 0 && Manager.HasActiveFeature();
    }

    private IEnumerator AnimatePlayerAvatarIfProgress()
    {
        // The avatar moves only when progress was made, preferring the startup level over the
        // focus level and starting from that level's previous level.
        if(didProgress)
        {
            if(levelToShowAtStartup.IsValid)
            {
                yield return MovePlayerAvatar(levelToShowAtStartup.PreviousLevel, levelToShowAtStartup);
            }
            else if(levelToFocus.IsValid)
            {
                yield return MovePlayerAvatar(levelToFocus.PreviousLevel, levelToFocus);
            }
        }
    }

    protected override bool LastPlayedLevelBelongsToCurrentMap()
    {
        // Compares the stored level type string with the TreasureHunt enum name, so only levels
        // started with that type count as belonging to this map.
        return lastLevelPlayedType == GameFlow.LevelType.TreasureHunt.ToString();
    }

    protected override MapStreamer.IDataProvider GetMapStreamerDataProvider
    {
        get
        {
            // No streamer data provider is supplied for this map.
            return null;
        }
    }

    /// <summary>
    /// The friends/settings sync and VIP change hooks are left empty, so this map does not react to
    /// those events.
    /// </summary>
    protected override void SubscribeToFriendsAndSettingsSynced(Action callback) {}
    protected override void UnsubscribeToFriendsAndSettingsSynced(Action callback) {}
    protected override void SubscribeToVIPStateChange(Action<bool> callback) {}
    protected override void UnsubscribeToVIPStateChange(Action<bool> callback) {}

    protected override void HandleScrollPanelClicked(MapDotBase mapDot)
    {
        // Only the dot whose LevelId equals the next level's index starts a level; taps on any
        // other dot do nothing.
        int levelId = mapDot.LevelId;
        LevelProxy nextLevel = Manager.GetNextLevel;

        if(levelId == nextLevel.Index)
        {
            TryShowLevelStartView(nextLevel);
        }
    }

    protected override void OnAndroidBackButton()
    {
        // Back always returns to the main MapView.
        TransitionAnimation.TransitionToView<MapView>();
    }

    protected override void OnApplicationWillEnterForeground()
    {
        StartTryEnd();
    }

    private void StartTryEnd()
    {
        // The end check starts only once the startup fiber has finished, so it never runs
        // alongside the startup sequence on that fiber.
        if(startupSequenceFiber.IsTerminated)
        {
            startupSequenceFiber.Start(TryEnd());
        }
    }

    protected override MapAvatarController.IDataRetriever GetMapAvatarDataRetriever()
    {
        // Passes this view so the retriever can reach the scroll panel and the map streamer.
        return new MapAvatarDataRetriever(this);
    }

    protected override UIViewManager.UIViewState ShowMapButtonView()
    {
        return UIViewManager.Instance.ShowView<TreasureHuntMapButtonView>();
    }

    protected override LevelProxy FarthestCompletedLevel
    {
        get
        {
            // Builds the proxy against the level database registered under the TreasureHunt map
            // identifier, using the index the manager reports.
            var treasureLevelDB = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<TreasureHuntLevelDatabase>((MapIdentifier)"TreasureHunt");
            return new LevelProxy(treasureLevelDB, Manager.FarthestCompletedLevel);
        }
    }

    protected override LevelProxy FarthestUnlockedLevel
    {
        get
        {
            // The manager's next level is treated as the farthest one the player may enter.
            return Manager.GetNextLevel;
        }
    }

    private void TryShowLevelStartView(LevelProxy levelProxy)
    {
        UserSettingsManager userSettingsManager = ManagerRepository.Get<UserSettingsManager>();

        // A start view opens when the player has at least one life or has infinite lives;
        // otherwise HandleOutOfLives runs on a pooled fiber.
        if(userSettingsManager.Lives > 0 || ManagerRepository.Get<LivesManager>().HasInfiniteLives())
        {
            ShowLevelStartView(levelProxy);
        }
        else
        {
            FiberCtrl.Pool.Run(HandleOutOfLives(), false);
        }
    }

    protected override UIViewManager.UIViewState ShowNoMoreLivesView()
    {
        return UIViewManager.Instance.ShowView<NoMoreLivesView>();
    }

    private void ShowLevelStartView(LevelProxy levelProxy)
    {
        // For a level whose DisplayName is 7, the title is the localized form of Level 7. The
        // TreasureHunt level type set here is the value LastPlayedLevelBelongsToCurrentMap later
        // compares against.
        var data = new GameFlow.LevelFlowParameters
        {
            levelProxy = levelProxy,
            levelIndex = levelProxy.Index,
            levelType = GameFlow.LevelType.TreasureHunt,
            titleText = string.Format(L.Get("Level {0}"), levelProxy.DisplayName)
        };

        GameFlow.StartNewGameFlow(data, null);
    }
    #endregion

    private void ReturnToMainMapClicked(UIEvent e)
    {
        // Leaves for the main MapView.
        TransitionAnimation.TransitionToView<MapView>();
    }

    /// <summary>
    /// Feeds the avatar controller for this map: only the player's own avatar, placed by the
    /// manager's next level and the map streamer's dot positions.
    /// </summary>
    private class MapAvatarDataRetriever : Synetro.MapAvatarDataProvider, MapAvatarController.IDataRetriever, MapAvatar.IDataRetriever
    {
        private readonly MapViewBase mapViewBase;

        public MapAvatarDataRetriever(MapViewBase mapViewBase) : base(ManagerRepository.Get<CloudClient>(), ManagerRepository.Get<VipManager>())
        {
            this.mapViewBase = mapViewBase;
        }

        /// <inheritdoc/>
        public Transform GetAvatarRoot
        {
            get
            {
                // Avatars are parented under the scroll panel's scroll root so they scroll with
                // the map.
                return mapViewBase.ScrollPanel.ScrollRoot;
            }
        }

        /// <inheritdoc/>
        public int GetFarthestUnlockedLevel
        {
            get
            {
                // Reads the manager afresh on each access, like the view's own Manager property.
                return FeatureManager.GetFeatureHandler<TreasureHuntManager>().GetNextLevel.Index;
            }
        }

        /// <inheritdoc/>
        public bool CanShowOtherAvatars
        {
            get
            {
                // Other avatars are turned off, and GetAvatarsList returns null to match.
                return false;
            }
        }

        /// <inheritdoc/>
        public AnimationCurve GetMovementCurve
        {
            get
            {
                return Database.Curves.MapAvatarMovementCurve;
            }
        }

        /// <inheritdoc/>
        public System.Collections.Generic.List<MapAvatarController.IAvatarsInfoProvider> GetAvatarsList
        {
            get
            {
                return null;
            }
        }

        /// <inheritdoc/>
        public UnityEngine.Vector3 GetDotPosition(int dotIndex)
        {
            UnityEngine.Vector3 position;
            // When the streamer has no position for the dot, a fixed fallback position is returned
            // instead.
            if(mapViewBase.mapStreamer.TryGetDotPosition(dotIndex, out position))
            {
                return position;
            }
            else
            {
                return new UnityEngine.Vector3(0, 0, -9999);
            }
        }
    }
}
