/*
 * Presents treasure hunt rewards, passed as a List<ItemAmount> in the first view parameter, inside
 * a present that opens when the player claims. Claim starts ClaimRewards once on animationFiber.
 * ClaimRewards blocks input, logs the items, opens the present and fans the items out through
 * AnimateItemsUp. It then sends each spawned object to the currency overlay, the coin animation or
 * a lives pop, and finally closes and moves to MapView. AnimateItemsUp fills rewardObjects, which
 * ClaimRewards then walks, and leaving the view terminates the fiber.
 */
using System.Collections;
using System.Collections.Generic;
using Fibers;
using VelviNia.FeatureManager;
using VelviNia.Foundation;
using VelviNia.PuzzleGames.GameFlow;
using VelviNia.PuzzleGames.Gameplay;
using UnityEngine;

public class TreasureHuntRewardView : UIView
{
    [Header("Level Rush Reward View")]
    #pragma warning disable 649
    private List<ItemAmount> rewardItems;
    /// <summary>
    /// Set by the first Claim so repeated taps do not start the sequence twice.
    /// </summary>
    private bool claimed;

    [SerializeField] private UIInstantiator ClaimButton;
    [SerializeField] private UIInstantiator ClaimButtonDisabled;
    [SerializeField] private Transform ObjectSource;
    [SerializeField] private Transform ObjectDestination;
    [SerializeField] private AnimationCurve rewardScaleCurve;
    [SerializeField] private AnimationCurve rewardMoveCurve;

    [SerializeField] private SkeletonAnimation presentSpine;
    [SerializeField] private ParticleSystem puff;
    [SerializeField] private CoinAnimation coinAnimationPrefab;
    private CurrencyOverlay currencyOverlay;

    private TreasureHuntManager treasureHuntManager;

    [SerializeField] private float fanAnimationDuration = 0.3f;
    [SerializeField] private float fanPauseDuration = 0.2f;
    [SerializeField] private int fanAngle = 45;

    /// <summary>
    /// Runs the claim sequence; it is terminated in ViewWillDisappear so the animation stops with
    /// the view.
    /// </summary>
    private readonly Fiber animationFiber = new Fiber();
    /// <summary>
    /// Maps each spawned reward object to the ItemAmount it came from; coins and unlimited lives
    /// get one object, other items one per unit.
    /// </summary>
    private readonly Dictionary<GameObject, ItemAmount> rewardObjects = new Dictionary<GameObject, ItemAmount>();

    protected override void ViewLoad (object[] parameters)
    {
        treasureHuntManager = FeatureManager.GetFeatureHandler<TreasureHuntManager>();
        Database.Sounds.TreasureHuntReward.Play();

        // Cast without checks: the first parameter must be a List<ItemAmount>.
        rewardItems = (List<ItemAmount>)parameters [0];
        ClaimButtonDisabled.gameObject.SetActive(false);
        ClaimButton.gameObject.SetActive(true);

        // Loops the rumble animation until the present is opened.
        presentSpine.PlayAnimation(0, "rumble", true);
    }

    protected override void ViewDidAppear()
    {
        currencyOverlay = this.ObtainOverlay<CurrencyOverlay>();
        foreach(ItemAmount item in rewardItems)
        {
            if(item.ItemId == ItemDatabase.COIN)
            {
                // For coin rewards the overlay starts from the current coins minus the reward
                // amount, so it shows the balance without that reward.
                currencyOverlay.PrepareDisplayInfo(string.Empty, ManagerRepository.Get<UserSettingsManager>().GetCoins() - item.Amount);
            }
        }
    }

    protected override void ViewWillDisappear()
    {
        animationFiber.Terminate();
    }

    protected override void ViewDidDisappear()
    {
        this.ReleaseOverlay<CurrencyOverlay>();
    }

    private IEnumerator ClaimRewards()
    {
        UICamera.DisableInput();
        // Input comes back when the sequence ends, also when the view closes mid-animation.
        yield return new Fiber.OnExit(UICamera.EnableInput);
        LevelSession levelSession = ManagerRepository.Get<LevelSession>();
        Analytics.Instance.LogItemsRecieved(rewardItems, treasureHuntManager.FeatureType, treasureHuntManager.GetActivatedFeature().Id, "0", levelSession);

        // Swaps to the disabled claim button once claiming has begun.
        ClaimButtonDisabled.gameObject.SetActive(true);
        ClaimButton.gameObject.SetActive(false);
        presentSpine.PlayAnimation(0, "open");
        Database.Sounds.rippingSound.Play();
        // Waits half a second for the open animation before switching to its looping cycle.
        yield return FiberHelper.Wait(0.5f);

        presentSpine.PlayAnimation(0, "open cycle", true);

        // Count items for rotation
        int totalItems = 0;
        // Coins and unlimited lives count once whatever their amount, other items once per unit;
        // for example 3 boosters, 500 coins and unlimited lives give 3 + 1 + 1 = 5.
        foreach (ItemAmount item in rewardItems)
        {
            if(item.ItemId != ItemDatabase.UNLIMITED_LIVES && item.ItemId != ItemDatabase.COIN)
            {
                totalItems += item.Amount;
            }
            else
            {
                totalItems += 1;
            }
        }
        // Clamped to at least 1 so the totalItems - 1 passed below is never negative.
        totalItems = Mathf.Max (totalItems, 1);

        int counter = 0;
        foreach (ItemAmount item in rewardItems)
        {
            for (int i = 0; i < item.Amount; i++)
            {
                yield return AnimateItemsUp (item, counter, totalItems - 1, fanAngle);
                counter++;
                // Coins and unlimited lives leave after one pass, matching the single count they
                // got above; counter keeps running across all items as the fan index.
                if (item.ItemId == ItemDatabase.UNLIMITED_LIVES || item.ItemId == ItemDatabase.COIN) break;
            }
        }

        yield return FiberHelper.Wait(1f);

        int rewardCounter = 0;
        // Each object is handled by type: unlimited lives scale, pop with a puff and are
        // destroyed; coins go through AnimateCoins; other items go to the overlay with a third
        // argument that grows by 0.2 per reward handled (1.0, 1.2, 1.4).
        foreach(var rewardPair in rewardObjects)
        {
            var rewardObject = rewardPair.Key;
            var reward = rewardPair.Value;
            if (reward.ItemId == ItemDatabase.UNLIMITED_LIVES)
            {
                yield return rewardObject.transform.ScaleTransform(Vector3.zero, Vector3.one, Database.Curves.UnlimitedLivesCurve, 2f);
                puff.transform.position = rewardObject.transform.position;
                puff.Play(true);
                Database.Sounds.livesPop.Play();
                Destroy(rewardObject);
                yield return FiberHelper.Wait(0.5f);
            }
            else if (reward.ItemId == ItemDatabase.COIN)
            {
                yield return AnimateCoins(reward.Amount, rewardObject.transform);
            }
            else
            {
                currencyOverlay.PrepareDisplayInfo(SingletonAsset<ItemDatabase>.Instance.GetSpriteNameForItem(reward), SingletonAsset<ItemDatabase>.Instance.GetNumberOfItem(reward));
                currencyOverlay.AnimateItem(rewardObject.transform, true, 1f + rewardCounter*0.2f, 1f);
                yield return currencyOverlay.WaitForAnimationToComplete();
            }
            rewardCounter++;
        }
        // Clears the overlay's display info once all rewards are handled.
        currencyOverlay.PrepareDisplayInfo(string.Empty);

        // Closes with result 1, then transitions to the main MapView.
        Close(1);

        TransitionAnimation.TransitionToView<MapView>();
    }

    private IEnumerator AnimateItemsUp (ItemAmount item, int itemIndex, int totalItems, int fanAngle)
    {
        // Spawns the item's display object under this view; the infinity sprite shows only for
        // unlimited lives, and the label only for coins and unlimited lives.
        ItemDatabaseItem rewardItem = SingletonAsset<ItemDatabase>.Instance.GetItemObject(item, transform);

        if (item.ItemId == ItemDatabase.UNLIMITED_LIVES)
        {
            rewardItem.infinitySprite.gameObject.SetActive(true);
            rewardItem.label.gameObject.SetActive(true);
        }
        else if(item.ItemId == ItemDatabase.COIN)
        {
            rewardItem.infinitySprite.gameObject.SetActive(false);
            rewardItem.label.gameObject.SetActive(true);
        }
        else
        {
            rewardItem.infinitySprite.gameObject.SetActive(false);
            rewardItem.label.gameObject.SetActive(false);
        }

        rewardObjects.Add(rewardItem.gameObject, item);

        // FAN ANIMATIONS
        float angle = totalItems > 0 ? ((float)itemIndex/ (float)totalItems - 0.5f) * fanAngle : 0f;
        // The angle spreads items evenly across fanAngle around the source-to-destination line.
        // With totalItems 4 and fanAngle 45, index 0 gets -22.5, index 2 gets 0 and index 4 gets
        // 22.5 degrees, and a lone item gets 0.
        float dist = (ObjectDestination.position - ObjectSource.position).magnitude;
        Vector3 dir = (ObjectDestination.position - ObjectSource.position).normalized;
        // Rotates the direction about z by that angle while keeping the full source-to-destination
        // distance.
        dir = Quaternion.Euler(0.0f, 0.0f, angle) * dir;

        // MOVE AND SCALE
        yield return FiberHelper.RunParallel(new IEnumerator[] 
        {
            rewardItem.transform.MoveLocalTransform (ObjectSource.position, ObjectSource.position + dir * dist  + Vector3.back * -itemIndex, rewardMoveCurve, fanAnimationDuration),
            rewardItem.transform.ScaleTransform (Vector3.zero, rewardItem.transform.localScale, rewardScaleCurve, fanAnimationDuration)
        });

        // Move and scale run together for fanAnimationDuration, each item ending offset by its
        // index on z; then the fan pauses before the next item spawns.
        yield return FiberHelper.Wait(fanPauseDuration);
    }

    private void Claim(UIEvent e)
    {
        if(!claimed)
        {
            claimed = true;
            animationFiber.Start (ClaimRewards());
        }
    }

    private IEnumerator AnimateCoins(int numCoins, Transform item)
    {
        Vector3 sourcePos = item.position;
        // Shows the balance less these coins before they fly from the object's position; the
        // object is destroyed afterwards.
        currencyOverlay.PrepareDisplayInfo(string.Empty, ManagerRepository.Get<UserSettingsManager>().GetCoins() - numCoins);
        
        if(currencyOverlay != null)
        {
            yield return currencyOverlay.AnimateCoins(numCoins, sourcePos);
        }

        Destroy(item.gameObject);
        yield return FiberHelper.Wait(0.1f);
    }
}
