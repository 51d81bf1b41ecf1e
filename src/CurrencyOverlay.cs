using System;
using System.Collections;
using Fibers;
using UnityEngine;
using VelviNia.Foundation;

/// <summary>
/// The counter that reward screens lay over themselves (ObtainOverlay): it shows the player's
/// coins, or for an item reward that item's sprite and owned amount, and pulses as rewards land.
/// Tapping it opens the shop where the current screen allows it (OnCoinButtonClicked).
/// </summary>
public class CurrencyOverlay : UIView
{
    public UISprite icon;

    public UILabel amount;

    public AnimationCurve scaleCurve;

    /// <summary>
    /// Set by the screen under the overlay while it has focus; null means the tap does nothing.
    /// </summary>
    public Action OnCoinButtonClicked;

    const string COIN_SPRITE = "Coin";

    string spriteName = string.Empty;
    int shownAmount;
    bool refreshPaused;
    readonly Fiber animFiber = new Fiber();

    protected override void ViewLoad(object[] parameters)
    {
        PrepareDisplayInfo(string.Empty);
    }

    protected override void ViewWillAppear()
    {
        ManagerRepository.Get<UserSettingsManager>().CoinsChanged += CoinsChanged;
    }

    protected override void ViewWillDisappear()
    {
        ManagerRepository.Get<UserSettingsManager>().CoinsChanged -= CoinsChanged;
        animFiber.Terminate();
    }

    void CoinsChanged()
    {
        if (!refreshPaused && string.IsNullOrEmpty(spriteName))
        {
            SetAmount(ManagerRepository.Get<UserSettingsManager>().GetCoins());
        }
    }

    /// <summary>
    /// An empty sprite name shows coins. A negative amount shows what the player owns now.
    /// </summary>
    public void PrepareDisplayInfo(string spriteName, int amountToShow = -1)
    {
        this.spriteName = spriteName ?? string.Empty;
        if (icon != null)
        {
            icon.SpriteName = string.IsNullOrEmpty(this.spriteName) ? COIN_SPRITE : this.spriteName;
        }
        SetAmount(amountToShow >= 0 ? amountToShow : GetItemAmount(this.spriteName));
    }

    /// <summary>
    /// What the player owns of the item drawn with this sprite; coins for an empty name. A sprite
    /// no item uses gives 0.
    /// </summary>
    public int GetItemAmount(string spriteName)
    {
        if (string.IsNullOrEmpty(spriteName) || spriteName == COIN_SPRITE)
        {
            return ManagerRepository.Get<UserSettingsManager>().GetCoins();
        }

        ItemDatabase itemDatabase = SingletonAsset<ItemDatabase>.Instance;
        if (itemDatabase != null)
        {
            foreach (ItemDatabase.Item item in itemDatabase.items)
            {
                if (item.spriteName == spriteName)
                {
                    return Mathf.Max(0, itemDatabase.GetNumberOfItem(item.itemType));
                }
            }
        }
        return 0;
    }

    public void PauseRefreshingCoins(bool pause)
    {
        refreshPaused = pause;
        if (!pause)
        {
            CoinsChanged();
        }
    }

    /// <summary>
    /// One reward has landed: the amount moves on to what the player now owns and the counter
    /// pulses. The pitch is for the landing sound, which plays nothing here.
    /// </summary>
    public void AnimateCoins(bool updateText, float soundPitch = 1f)
    {
        if (updateText)
        {
            SetAmount(GetItemAmount(spriteName));
        }
        animFiber.Start(Pulse());
    }

    /// <summary>
    /// Coins fly from sourcePos to the counter, then the counter shows the new balance.
    /// </summary>
    public IEnumerator AnimateCoins(int numCoins, Vector3 sourcePos)
    {
        if (numCoins > 0 && icon != null)
        {
            yield return FiberHelper.Wait(0.3f);
        }
        SetAmount(GetItemAmount(spriteName));
        yield return Pulse();
    }

    /// <summary>
    /// Moves a reward object onto the counter after a delay, then updates the counter.
    /// </summary>
    public void AnimateItem(Transform item, bool updateText, float delay, float duration)
    {
        animFiber.Start(AnimateItemCr(item, updateText, delay, duration));
    }

    IEnumerator AnimateItemCr(Transform item, bool updateText, float delay, float duration)
    {
        yield return FiberHelper.Wait(delay);
        if (item != null && icon != null)
        {
            yield return FiberAnimation.MoveTransform(item, item.position, icon.transform.position, scaleCurve, duration);
        }
        if (updateText)
        {
            SetAmount(GetItemAmount(spriteName));
        }
        yield return Pulse();
    }

    public IEnumerator WaitForAnimationToComplete()
    {
        while (!animFiber.IsTerminated)
        {
            yield return null;
        }
    }

    IEnumerator Pulse()
    {
        if (amount == null)
        {
            yield break;
        }
        yield return FiberAnimation.ScaleTransform(amount.transform, Vector3.one, new Vector3(1.4f, 1.4f, 1f), scaleCurve, 0.4f);
        amount.transform.localScale = Vector3.one;
    }

    void SetAmount(int value)
    {
        shownAmount = value;
        if (amount != null)
        {
            amount.text = shownAmount.ToString();
        }
    }

    void CoinButtonClicked(UIEvent e)
    {
        if (OnCoinButtonClicked != null)
        {
            OnCoinButtonClicked();
        }
    }
}
