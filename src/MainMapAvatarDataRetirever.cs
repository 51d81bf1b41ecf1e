/*
 * Gives map avatars what they need on the main map: the scroll root to parent them to, the
 * player's farthest unlocked level, a movement curve and dot positions. It also supplies one
 * avatar source, Facebook friends, which is shown only while the Facebook session is valid.
 */
using System.Collections.Generic;
using Synetro;
using Synetro.FacebookClient;
using UnityEngine;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;

public class MainMapAvatarDataRetirever : MapAvatarDataProvider, MapAvatarController.IDataRetriever, MapAvatar.IDataRetriever
{
    private readonly MapView mainMapView;
    private readonly List<MapAvatarController.IAvatarsInfoProvider> avatarLists;
    public MainMapAvatarDataRetirever(MapView view, CloudClient cloudClient, VipManager vipManager) : base(cloudClient, vipManager)
    {
        mainMapView = view;
        // The list is built once here, and GetAvatarsList returns this same instance.
        avatarLists = new List<MapAvatarController.IAvatarsInfoProvider>()
        {
            new MainMapFBFriendsAvatarsInfoProvider(cloudClient),
        };
    }

    public Transform GetAvatarRoot
    {
        get
        {
            return mainMapView.ScrollPanel.ScrollRoot;
        }
    }

    public int GetFarthestUnlockedLevel
    {
        get { return MainProgressionManager.Instance.GetFarthestUnlockedLevelIndex(); }
    }

    public bool CanShowOtherAvatars
    {
        get { return ManagerRepository.Get<FacebookClient>().IsSessionValid; }
    }

    public AnimationCurve GetMovementCurve
    {
        get { return Database.Curves.MapAvatarMovementCurve; }
    }

    public List<MapAvatarController.IAvatarsInfoProvider> GetAvatarsList
    {
        get { return avatarLists; }
    }

    public Vector3 GetDotPosition(int dotIndex)
    {
        Vector3 position;
        bool foundDot = mainMapView.mapStreamer.TryGetDotPosition(dotIndex, out position);
        // A missing dot yields (0, 0, -9999) instead of an error, so callers always get a
        // position.
        return foundDot ? position : Vector3.back * 9999;
    }
}
