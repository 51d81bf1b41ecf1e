using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;
using UnityEngine;

/// <summary>
/// The main map's buttons over the map: lives bar (with the time to the next life), coins and
/// scrolling by 40 levels. Parameters: [0] the MapView.
/// </summary>
public class MapViewButtons : MapButtonView
{
    [SerializeField] private CoinsButton coinsButton;
    [SerializeField] private AdFreePackButton adFreePackButton;

    private MapView mapView;

    public CoinsButton CoinsButton
    {
        get { return coinsButton; }
    }

    protected override void ViewLoad(object[] parameters)
    {
        mapView = (parameters != null && parameters.Length > 0) ? parameters[0] as MapView : null;
    }

    void Update()
    {
        timeLeftLabel.text = ManagerRepository.Get<LivesManager>().GetTimeLeftString();
        adFreePackButton.gameObject.SetActive(ManagerRepository.Get<AdFreePeriodEndManager>().ShouldShowAdFreePeriodEndPackTimer);
    }

    /// <summary>
    /// The map's tournament button: opens the tournament once its unlock level is reached.
    /// </summary>
    void TournamentButtonClicked(UIEvent e)
    {
        if (MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber() >= GameFeaturesManager.GetUnlockLevelForGameFeature(FeatureType.Tournament))
        {
            TransitionAnimation.TransitionToView<TournamentView>(-1);
        }
    }

    /// <summary>
    /// The no-ads pack's button, shown with its countdown while the pack is offered: opens the offer.
    /// </summary>
    void AdFreePackButtonClicked(UIEvent e)
    {
        FiberCtrl.Pool.Run(ManagerRepository.Get<AdFreePeriodEndManager>().ShowPackView());
    }

    void ScrollUpClicked(UIEvent e)
    {
        if (mapView != null)
        {
            mapView.RefocusCameraOnLevel(1);
        }
    }

    void ScrollDownClicked(UIEvent e)
    {
        if (mapView != null)
        {
            mapView.RefocusCameraOnLevel(-1);
        }
    }
}
