/*
 * Shows a Level Rush reward present and, when it is claimed, animates its contents into the
 * currency display. ViewLoad receives the reward and skins the present. ViewDidAppear removes the
 * matching present from the map and gets the currency overlay that ClaimRewards needs later, so
 * claiming relies on the view having appeared. Claim runs ClaimRewards on one fiber: it opens the
 * present and fans out one object per item unit through AnimateItemsUp, which records each object
 * in rewardObjects. It then walks that dictionary to pop lives objects or fly the rest into the
 * overlay, and closes with result 1.
 */
using System.Collections;
using System.Collections.Generic;
using Fibers;
using VelviNia.FeatureManager;
using UnityEngine;
using VelviNia.PuzzleGame.MainLevels;



public class LevelRushRewardView : UIView
{
    [Header("Level Rush Reward View")]
    List<ItemAmount> rewardItems;

    /// <summary>
    /// Cast from the first view parameter in ViewLoad, then used to pick the present skin and to
    /// find the matching present on the map.
    /// </summary>
    private LevelRushConfig.Reward reward;

    [SerializeField] private UIInstantiator ClaimButton;
    [SerializeField] private UIInstantiator ClaimButtonDisabled;
    [SerializeField] private Transform ObjectSource;
    [SerializeField] private Transform ObjectDestination;
    [SerializeField] private AnimationCurve rewardScaleCurve;
    [SerializeField] private AnimationCurve rewardMoveCurve;
    [SerializeField] private SkeletonAnimation presentSpine;
    [SerializeField] private ParticleSystem puff;


    /// <summary>
    /// Length of each object's fly-out and scale-up; the pause below follows it, so n objects take
    /// about n times the sum of both.
    /// </summary>
    [SerializeField] private float fanAnimationDuration = 0.1f;
    [SerializeField] private float fanPauseDuration = 0.1f;


    private CurrencyOverlay currencyOverlay;

    private readonly Fiber animationFiber = new Fiber();
    /// <summary>
    /// AnimateItemsUp adds each spawned object with the item it shows, and ClaimRewards enumerates
    /// the entries afterwards to finish each object.
    /// </summary>
    private readonly Dictionary<GameObject, ItemAmount> rewardObjects = new Dictionary<GameObject, ItemAmount>();
    
    private LevelRushManager Manager
    {
        get
        {
            return FeatureManager.GetFeatureHandler<LevelRushManager>();
        }
    }
    
    private LevelRushManagerProvider Provider
    {
        get { return Manager.Provider; }
    }
    

    protected override void ViewLoad(params object[] parameters)
    {
        Database.Sounds.LevelRushReward.Play();

        // The caller must pass a LevelRushConfig.Reward first; any other type makes this cast
        // throw.
        reward = (LevelRushConfig.Reward) parameters[0];

        rewardItems = reward.Items;
        ClaimButtonDisabled.gameObject.SetActive(false);
        ClaimButton.gameObject.SetActive(true);

        presentSpine.skeleton.SetSkin(Provider.GetSkinNameForReward(reward));
        presentSpine.PlayAnimation(0, "claim", true);
    }

    protected override void ViewDidAppear()
    {
        //Get mapscreen
        var mapScreen = UIViewManager.Instance.FindView<MapView>();
        
        //Get mapscreen rushpresents
        var mapPresents = mapScreen.ScrollPanel.ScrollRoot.GetComponentsInChildren<LevelRushPresent>();

        //Get reward index
        var rewardIndex = Manager.GetRewardIndex(reward);
        
        //Destroy matching rushpresents
        foreach (var present in mapPresents)
        {
            // Every map present whose index equals this reward's index is destroyed, so the
            // claimed present is gone from the map behind this view.
            if (present.rewardIndex == rewardIndex)
            {
                Destroy(present.gameObject);
            }
        }

        //Get currencyOverlay
        currencyOverlay = this.ObtainOverlay<CurrencyOverlay>();
    }

    protected override void ViewWillDisappear()
    {
        // Stops ClaimRewards mid-run when the view closes, so no later animation step runs on the
        // closing view.
        animationFiber.Terminate();
    }

    protected override void ViewDidDisappear()
    {
        this.ReleaseOverlay<CurrencyOverlay>();
    }

    IEnumerator ClaimRewards()
    {
        // Input stays disabled for the whole sequence and is enabled again only after Close(1) at
        // the end.
        UICamera.DisableInput();

        ClaimButtonDisabled.gameObject.SetActive(true);
        ClaimButton.gameObject.SetActive(false);

        presentSpine.PlayAnimation(0, "open", false);
        Database.Sounds.rippingSound.Play();
        // The 0.8 second wait lets the one-shot open animation play before the looping open_idle
        // replaces it.
        yield return FiberHelper.Wait(0.8f);

        presentSpine.PlayAnimation(0, "open_idle", true);

        int totalItems = 0;

        foreach (var item in rewardItems)
        {
            // Unlimited lives count as one object whatever their amount, matching the single
            // object spawned for them below; e.g. an item of amount 3 plus unlimited lives of
            // amount 2 give 4.
            totalItems += item.ItemId != ItemDatabase.UNLIMITED_LIVES ? item.Amount : 1;
        }

        // Clamped to at least 1 so that totalItems - 1 below is never negative.
        totalItems = Mathf.Max(totalItems, 1);

        int counter = 0;

        foreach (var item in rewardItems)
        {
            for (int i = 0; i < item.Amount; i++)
            {
                // counter runs from 0 and the last index is passed as the spread, so with 4
                // objects the fan angles are -22.5, -7.5, 7.5 and 22.5 degrees.
                yield return AnimateItemsUp(item, counter, totalItems - 1, 45);

                counter++;

                if ( item.ItemId == ItemDatabase.UNLIMITED_LIVES)
                    break;
            }
        }

        yield return FiberHelper.Wait(1f);

        int index = 0;
        // index counts every entry, lives included, and only feeds the growing delay passed to
        // AnimateItem.
        foreach (var rewardPair in rewardObjects)
        {
            if (rewardPair.Value.ItemId == ItemDatabase.UNLIMITED_LIVES)
            {
                // Lives objects scale with the shared curve, are replaced by the puff at their
                // position and are destroyed rather than flown to the overlay.
                yield return FiberAnimation.ScaleTransform(rewardPair.Key.transform, Vector3.zero, Vector3.one, Database.Curves.UnlimitedLivesCurve, 1f);
                puff.transform.position = rewardPair.Key.transform.position;
                puff.Play(true);
                Database.Sounds.livesPop.Play();
                Destroy(rewardPair.Key);
                yield return FiberHelper.Wait(0.5f);
            }
            else
            {
                currencyOverlay.PrepareDisplayInfo(SingletonAsset<ItemDatabase>.Instance.GetSpriteNameForItem(rewardPair.Value),
                                                   SingletonAsset<ItemDatabase>.Instance.GetNumberOfItem(rewardPair.Value));

                // The delay grows by 0.1 s per entry (0.5, 0.6, 0.7 s…); the sound plays after a
                // fixed 0.5 s wait, and the loop blocks until the overlay finishes before the next
                // object.
                currencyOverlay.AnimateItem(rewardPair.Key.transform, true, 0.5f + (index) * 0.1f, 0.4f);
                yield return FiberHelper.Wait(0.5f);
                Database.Sounds.boosterReceived.Play();

                yield return currencyOverlay.WaitForAnimationToComplete();
            }
            index++;
        }

        currencyOverlay.PrepareDisplayInfo(string.Empty);

        Close(1);        //Close Reward view
        UICamera.EnableInput();
    }

    IEnumerator AnimateItemsUp(ItemAmount item, int itemIndex, int totalItems, int fanAngle)
    {
        LevelRushRewardItem rewardItem = Provider.GetRewardObject(item, transform);
        rewardObjects.Add(rewardItem.gameObject, item);

        // A spread of zero means a single object, which heads straight at the destination and
        // avoids a division by zero; otherwise itemIndex/totalItems runs 0..1, and subtracting 0.5
        // centres the fan on the source-to-destination line.
        float angle = totalItems > 0 ? ((float)itemIndex / (float)totalItems - 0.5f) * fanAngle : 0f;
        float dist = (ObjectDestination.position - ObjectSource.position).magnitude;
        Vector3 dir = (ObjectDestination.position - ObjectSource.position).normalized;
        dir = Quaternion.Euler(0f, 0f, angle) * dir;

        // Move and scale run in parallel for the same duration; Vector3.back times -itemIndex adds
        // itemIndex along +z so each object gets its own depth, and scale grows from zero to 1.4
        // times the object's starting local scale.
        yield
            return FiberHelper.RunParallel(FiberAnimation.MoveLocalTransform(rewardItem.transform,
                                                                             ObjectSource.position,
                                                                             ObjectSource.position + dir * (dist) +
                                                                             Vector3.back * (-itemIndex),
                                                                             rewardMoveCurve, fanAnimationDuration),
                                           FiberAnimation.ScaleTransform(rewardItem.transform, Vector3.zero,
                                                                         rewardItem.transform.localScale * 1.4f,
                                                                         rewardScaleCurve, fanAnimationDuration));
        yield return FiberHelper.Wait(fanPauseDuration);
    }

    void Claim(UIEvent e)
    {
        this.animationFiber.Start(ClaimRewards());
    }

    void Dismiss(UIEvent e)
    {
        // Closes with result 0, as opposed to the 1 returned after claiming.
        Close(0);
    }


}
