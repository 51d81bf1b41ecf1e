using VelviNia.FeatureManager;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;
using UnityEngine;

/// <summary>
/// The main map's buttons over the map: lives bar (with the time to the next life), coins,
/// scrolling by 40 levels, and a button for each running event (treasure hunt, mastery challenge,
/// daily quests with their badge, the cross-promotion's button to its hub). Parameters: [0] the MapView.
/// </summary>
public class MapViewButtons : MapButtonView
{
    [SerializeField] private CoinsButton coinsButton;
    [SerializeField] private UILabel treasureHuntTimeLeftLabel;
    [SerializeField] private MasteryChallengeButton masteryChallengeButton;
    [SerializeField] private GameObject dailyQuestButton;
    [SerializeField] private UILabel dailyQuestBadgeLabel;
    [SerializeField] private Transform crossPromotionButtonPivot;
    [SerializeField] private AdFreePackButton adFreePackButton;

    private MapView mapView;

    protected override void ViewLoad(object[] parameters)
    {
        mapView = (parameters != null && parameters.Length > 0) ? parameters[0] as MapView : null;
    }

    protected override void ViewWillAppear()
    {
        ManagerRepository.Get<DailyQuestManager>().EvaluateBadgeNotificationState();
        ManagerRepository.Get<CrossPromotionManager>().PromotionButtonUpdated += PromotionButtonUpdated;
        PromotionButtonUpdated(ManagerRepository.Get<CrossPromotionManager>().GetCurrentPromotionButton());
        UpdateEventButtons();
    }

    protected override void ViewWillDisappear()
    {
        ManagerRepository.Get<CrossPromotionManager>().PromotionButtonUpdated -= PromotionButtonUpdated;
    }

    void Update()
    {
        timeLeftLabel.text = ManagerRepository.Get<LivesManager>().GetTimeLeftString();
        UpdateEventButtons();
    }

    /// <summary>
    /// An event's button shows while the event runs; the promotion's button once its view was seen; the no-ads
    /// pack's button with its countdown while the pack is offered.
    /// </summary>
    void UpdateEventButtons()
    {
        TreasureHuntManager treasureHunt = FeatureManager.GetFeatureHandler<TreasureHuntManager>();
        treasureHuntTimeLeftLabel.gameObject.SetActive(treasureHunt.HasActiveFeature());
        treasureHuntTimeLeftLabel.text = treasureHunt.GetTimeLeftAsText();
        masteryChallengeButton.gameObject.SetActive(MasteryChallengeManager.Instance.IsMasteryChallengeActive);
        dailyQuestButton.SetActive(ManagerRepository.Get<DailyQuestManager>().IsReadyToPlay());
        int badge = ManagerRepository.Get<BadgeManager>().GetBadge(BadgeManager.DAILY_QUESTLEVEL_READY_TO_PLAY);
        dailyQuestBadgeLabel.text = dailyQuestButton.activeSelf && badge > 0 ? badge.ToString() : "";
        crossPromotionButtonPivot.gameObject.SetActive(ManagerRepository.Get<CrossPromotionManager>().ShouldShowPromotionButton);
        adFreePackButton.gameObject.SetActive(ManagerRepository.Get<AdFreePeriodEndManager>().ShouldShowAdFreePeriodEndPackTimer);
    }

    /// <summary>
    /// The promotion's button (from its bundle) sits on the map in place of the one before.
    /// </summary>
    void PromotionButtonUpdated(GameObject button)
    {
        foreach (Transform old in crossPromotionButtonPivot)
        {
            Destroy(old.gameObject);
        }
        if (button != null)
        {
            Instantiate(button, crossPromotionButtonPivot).name = button.name;
        }
    }

    void TreasureHuntButtonClicked(UIEvent e)
    {
        if (treasureHuntTimeLeftLabel.gameObject.activeSelf)
        {
            TransitionAnimation.TransitionToView<TreasureHuntMapView>();
        }
    }

    void DailyQuestButtonClicked(UIEvent e)
    {
        if (dailyQuestButton.activeSelf)
        {
            ManagerRepository.Get<DailyQuestManager>().Show();
        }
    }

    void CrossPromotionButtonClicked(UIEvent e)
    {
        if (crossPromotionButtonPivot.gameObject.activeSelf)
        {
            ManagerRepository.Get<CrossPromotionManager>().ShowHub(crossPromotionButtonPivot.position);
        }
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
