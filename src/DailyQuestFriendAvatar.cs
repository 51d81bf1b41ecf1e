/*
 * Animates a friend's avatar to a new position and then grants one coin. After a delay the
 * transform eases to nextPos. The coin is then added through UserSettingsManager and logged to
 * analytics. Next, a coin sprite flies from the portrait to the currency overlay, and the overlay
 * plays its own coin animation. All steps run in sequence on one fiber, which is terminated when
 * the object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class DailyQuestFriendAvatar : MonoBehaviour
{
    public Vector3 nextPos;
    public bool shouldMoveToNext = false;
    public CoinAnimation coinAnimationPrefab;
    public FacebookPortraitWithProgress portrait;
    public GameObject vipCrown;

    Fibers.Fiber moveFiber = new Fibers.Fiber();
    
    void OnEnable()
    {
        portrait.progress.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (moveFiber != null)
        {
            moveFiber.Terminate();
        }
    }
    
    public void MoveAvatar(float waitTime, CurrencyOverlay currencyOverlay)
    {
        // nextPos is read at the time of this call, so changing it afterwards does not redirect a
        // move that is already running.
        moveFiber.Start(AnimMove(waitTime, this.nextPos, currencyOverlay));
    }
    
    IEnumerator AnimMove(float waitTime, Vector3 newPos, CurrencyOverlay currencyOverlay)
    {
        // Move
        yield return FiberHelper.Wait(waitTime);
        yield return FiberAnimation.MoveTransform(
            transform,
            transform.position,
            newPos,
            AnimationCurve.EaseInOut(0f, 0f, 1f, 1f),
            0.4f
        );
        
        // AnimateCollect
        var coinsAmount = 1;
        // The coin is credited before the fly animation plays, so the balance is already updated
        // if the fiber is stopped mid-animation.
        VelviNia.Foundation.ManagerRepository.Get<UserSettingsManager>().AddCoins(coinsAmount, "DailyQuestFriend");
        
        var analyticsInfo = new CoinShopDataForAnalytics()
        {
            location = CoinShopLaunchLocation.DailyQuestView,
            levelId = VelviNia.Foundation.ManagerRepository.Get<DailyQuestManager>().GetActiveQuestNumberForAnalytics(),
            isGateLevel = false
        };
        Analytics.Instance.LogCoinsReceived(analyticsInfo, coinsAmount, "friendAvatar");
        yield return AnimateCoins(currencyOverlay, 1, portrait.transform.position, currencyOverlay.icon.transform.position, Vector3.one, Vector3.one);
    }
    
    IEnumerator AnimateCoins(CurrencyOverlay currencyOverlay, int numCoins, Vector3 posBegin, Vector3 posEnd, Vector3 scaleBegin, Vector3 scaleEnd)
    {
        // Both ends are shifted 5 units along Vector3.back (z decreased by 5), so the flying coins
        // sit at a different depth from the portrait and the icon.
        posBegin += Vector3.back * 5f;
        posEnd += Vector3.back * 5f;
		
        for (int i = 0; i < numCoins; ++i)
        {
            CoinAnimation coin = Instantiate(coinAnimationPrefab);
            coin.gameObject.SetLayerRecursively(gameObject.layer);
            coin.StartAnimation(posBegin, posEnd, scaleBegin, scaleEnd);
			
            yield return FiberHelper.Wait(0.1f);
        }
		
        yield return FiberHelper.Wait(0.1f);
        currencyOverlay.AnimateCoins(true, 1f);
		
        yield return FiberHelper.Wait(0.1f);
    }
}
