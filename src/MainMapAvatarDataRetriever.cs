/*
 * Supplies the main map's avatar system with the data it asks for: where avatars are parented, the
 * farthest unlocked level, whether friends' avatars may be shown, the movement curve and each
 * dot's world position. All of it is read on demand from the map view, the progression manager,
 * the Facebook client and the curve database. The only list it builds is at construction.
 */
using System.Collections.Generic;
using Synetro;
using VelviNia.PuzzleGame.MainLevels;
using VelviNia.Foundation;
using UnityEngine;

public class MainMapAvatarDataRetriever : MapAvatarDataProvider, MapAvatarController.IDataRetriever, MapAvatar.IDataRetriever
{
    private readonly MapView mainMapView;

    private readonly List<MapAvatarController.IAvatarsInfoProvider> avatarLists;

    public MainMapAvatarDataRetriever(MapView view, CloudClient cloudClient, VipManager vipManager)
        : base(cloudClient, vipManager)
    {
        mainMapView = view;
        // Built once and returned by reference, so callers of GetAvatarsList share this list and
        // any change they make to it.
        avatarLists = new List<MapAvatarController.IAvatarsInfoProvider>
        {
            new MainMapFBFriendsAvatarsInfoProvider(cloudClient)
        };
    }

    public Transform GetAvatarRoot => mainMapView.ScrollPanel.ScrollRoot;

    public int GetFarthestUnlockedLevel => MainProgressionManager.Instance.GetFarthestUnlockedLevelIndex();

    /// <summary>
    /// Other avatars are shown only while the Facebook session is valid.
    /// </summary>
    public bool CanShowOtherAvatars => ManagerRepository.Get<FacebookClient>().IsSessionValid;

    public AnimationCurve GetMovementCurve => Database.Curves.MapAvatarMovementCurve;

    public List<MapAvatarController.IAvatarsInfoProvider> GetAvatarsList => avatarLists;

    public Vector3 GetDotPosition(int dotIndex)
    {
        Vector3 dotPosition;
        // The streamer reports a position only for a dot it has already created.
        if (mainMapView.mapStreamer.TryGetDotPosition(dotIndex, out dotPosition))
        {
            return dotPosition;
        }

        //If the dot is not created by the streamer yet, we will hide the avatars by default
        return Vector3.back * 9999;
    }
}
