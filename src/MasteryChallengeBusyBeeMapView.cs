/*
 * Map view for the mastery challenge, built on MapViewBase. The startup sequence first moves the
 * avatar if progress was made. A completed event then has its rewards claimed before the view
 * returns to the main map. Otherwise a pending level start opens, and finally the view checks
 * whether the feature should end. Only the farthest unlocked level can be started from a dot, and
 * starting needs lives. Several base hooks are left empty, and the streamer data provider is null.
 */
using System.Collections;
using Synetro;
using VelviNia.Foundation;
using UnityEngine;

public class MasteryChallengeBusyBeeMapView : MapViewBase {
    
    /// <summary>
    /// The avatar moves before any view opens, so its animation finishes first.
    /// </summary>
    protected override IEnumerator StartupSequence() {
       
        yield return AnimatePlayerAvatarIfProgress();

        var manager = MasteryChallengeManager.Instance;

        if (manager.IsEventCompleted) {
            yield return manager.ClaimRewards();
            UIViewManager.Instance.FadeAndSwitchView<MapView>();
            yield break;
        }
        
        // levelToShowAtStartup is reset after use, so returning to this view does not reopen the
        // same level.
        if (levelToShowAtStartup.IsValid && manager.IsMasteryChallengeActive) {
            TryShowLevelStartView(levelToShowAtStartup);
            levelToShowAtStartup = LevelProxy.Invalid;
        }


        yield return TryEnd();
    }

    /// <summary>
    /// When FeatureManager reports that the feature should end for the manager's state, this ends
    /// the feature, waits for the end view and switches to the main map.
    /// </summary>
    IEnumerator TryEnd() {
        if (FeatureManager.Instance.ShouldEnd(MasteryChallengeManager.Instance.GetPersistableState)) {
            FeatureManager.Instance.EndFeature("CHANGE-ME-WHEN-IMPLEMENTED");
            yield return MasteryChallengeManager.Instance.ShowEndView();
            UIViewManager.Instance.FadeAndSwitchView<MapView>();
        }
    }

    /// <summary>
    /// Moves the avatar from the previous level to the startup level, or else to the focus level.
    /// Nothing moves when no progress was made.
    /// </summary>
    IEnumerator AnimatePlayerAvatarIfProgress() {
        if (didProgress) {
            if (levelToShowAtStartup.IsValid) {
                yield return MovePlayerAvatar(levelToShowAtStartup.PreviousLevel, levelToShowAtStartup);
            } else if (levelToFocus.IsValid) {
                yield return MovePlayerAvatar(levelToFocus.PreviousLevel, levelToFocus);
            }
        }
    }

    /// <summary>
    /// Compares the stored last-level type string with the name of the MasteryChallenge level type.
    /// </summary>
    protected override bool LastPlayedLevelBelongsToCurrentMap() {
        return lastLevelPlayedType == GameFlow.LevelType.MasteryChallenge.ToString();
    }

    protected override MapStreamer.IDataProvider GetMapStreamerDataProvider {
        get { return null;  }
    }

    protected override void SubscribeToFriendsAndSettingsSynced(System.Action callback) {
    }

    protected override void UnsubscribeToFriendsAndSettingsSynced(System.Action callback) {
    }

    protected override void SubscribeToVIPStateChange(System.Action<bool> callback) {
    }

    protected override void UnsubscribeToVIPStateChange(System.Action<bool> callback) {
    }

    protected override UIViewManager.UIViewState ShowNoMoreLivesView() {
        return UIViewManager.Instance.ShowView<NoMoreLivesView>();
    }

    /// <summary>
    /// Taps on any dot other than the next level's index are ignored.
    /// </summary>
    protected override void HandleScrollPanelClicked(MapDotBase mapDot) {
        var clickedLevelId = mapDot.LevelId;
        var farthestUnlockedLevel = MasteryChallengeManager.Instance.GetNextLevel;

        if (clickedLevelId == farthestUnlockedLevel.Index) {
            TryShowLevelStartView(farthestUnlockedLevel);
        }
    }

    protected override void OnAndroidBackButton() {
        UIViewManager.Instance.FadeAndSwitchView<MapView>();
    }

    /// <summary>
    /// Reruns only the end check on returning to the foreground, and only if the startup fiber has
    /// finished, so a running startup sequence is not restarted.
    /// </summary>
    protected override void OnApplicationWillEnterForeground() {
        if (startupSequenceFiber.IsTerminated) {
            startupSequenceFiber.Start(TryEnd());
        }
    }

    protected override MapAvatarController.IDataRetriever GetMapAvatarDataRetriever() {
        return new MapAvatarDataRetriever(this, ManagerRepository.Get<CloudClient>(), ManagerRepository.Get<VipManager>());
    }

    protected override UIViewManager.UIViewState ShowMapButtonView() {
        return UIViewManager.Instance.ShowView<MasteryChallengeMapButtonView>();
    }


    protected override LevelProxy FarthestCompletedLevel {
        get { return new LevelProxy(Database.MasteryChallengeDatabase, MasteryChallengeManager.Instance.GetFarthestCompletedLevel); }
    }


    protected override LevelProxy FarthestUnlockedLevel {
        get { return MasteryChallengeManager.Instance.GetNextLevel; }
    }

    /// <summary>
    /// With lives left, this starts the level flow. At zero lives, HandleOutOfLives runs on a
    /// pooled fiber instead.
    /// </summary>
    void TryShowLevelStartView(LevelProxy levelProxy) {
        if (ManagerRepository.Get<UserSettingsManager>().Lives > 0) {
            ShowLevelStartView(levelProxy);
        }
        else {
            FiberCtrl.Pool.Run(HandleOutOfLives(), bucket:false);
        }
    }

    /// <summary>
    /// Builds flow parameters of the MasteryChallenge type, titled with the localized "Level {0}"
    /// and the level's display name.
    /// </summary>
    void ShowLevelStartView(LevelProxy levelProxy) {
        var levelFlowParameters = new GameFlow.LevelFlowParameters {
            levelProxy = levelProxy,
            levelIndex = levelProxy.Index,
            levelType = GameFlow.LevelType.MasteryChallenge,
            titleText = string.Format(L.Get("Level {0}"), levelProxy.DisplayName)
        };

        GameFlow.StartNewGameFlow(levelFlowParameters);
    }


    /// <summary>
    /// Avatar data for this map. Avatars hang under the scroll root, the farthest level comes from
    /// MasteryChallengeManager, and other players' avatars are never shown.
    /// </summary>
    protected class MapAvatarDataRetriever : Synetro.MapAvatarDataProvider, MapAvatarController.IDataRetriever, MapAvatar.IDataRetriever {
        readonly MapViewBase mapViewBase;
        public MapAvatarDataRetriever(MapViewBase mapViewBase, CloudClient cloudClient, VipManager vipManager) : base(cloudClient, vipManager) {
            this.mapViewBase = mapViewBase;
        }

        public Transform GetAvatarRoot {
            get { return mapViewBase.ScrollPanel.ScrollRoot; }
        }

        public int GetFarthestUnlockedLevel {
            get {return MasteryChallengeManager.Instance.GetNextLevel.Index;}
        }

        public bool CanShowOtherAvatars {
            get { return false; }
        }

        public AnimationCurve GetMovementCurve {
            get { return Database.Curves.MapAvatarMovementCurve; }
        }

        public System.Collections.Generic.List<MapAvatarController.IAvatarsInfoProvider> GetAvatarsList {
            get {return null;}
        }

        /// <summary>
        /// Returns the fixed vector (0, 0, -9999) when the map streamer has no position for the
        /// dot.
        /// </summary>
        public Vector3 GetDotPosition(int dotIndex) {
            Vector3 position;
            if (mapViewBase.mapStreamer.TryGetDotPosition(dotIndex, out position)) {
                return position;
            }
            return new Vector3(0f, 0f, -9999f);
        }
    }

}
