/*
 * Shows a short info popup for a reward. It uses a small dialog for a single item, or a big one
 * that pairs a coin amount with a booster or ticket icon. The chosen dialog scales in, stays up
 * for three seconds or until a mouse press, and then scales out, all on one fiber. Close cuts this
 * short with a faster scale-out, and infoDialogIsShowing blocks new Show calls while a popup is
 * up.
 */
using UnityEngine;
using System.Collections;
using static Database;
using VelviNia.Validation;

public class DailyQuestInfoDialog : MonoBehaviour
{
    [SerializeField]
    private GameObject smallDialog;

	[SerializeField]
	private GameObject bigDialog;

    [SerializeField]
    [OptionalSerializedField]
    private UILabel smallDialogItemAmount;
    
    [SerializeField]
    [OptionalSerializedField]
    private UISprite smallDialogIcon;

    [SerializeField]
    private UILabel bigDialogCoinAmount;

    [SerializeField]
    private UISprite bigDialogBoosterIcon;

    private GameObject currentShowDialog;
    /// <summary>
    /// Set when the show animation starts, and cleared only by the OnExit callback handed to the
    /// fiber.
    /// </summary>
    private bool infoDialogIsShowing;

    Fibers.Fiber infoDialogFiber = new Fibers.Fiber();

    private void Awake()
    {
        smallDialog.SetActive(false);
        bigDialog.SetActive(false);
    }

    private void OnDestroy()
    {
        infoDialogFiber.Terminate();
    }

    public void Show(int coinAmount, StartBoosterType boosterType = StartBoosterType.None, TournamentRank ticketRank = TournamentRank.None)
    {
        if (infoDialogIsShowing)
        {
            return;
        }

        // With no booster or ticket, coins appear alone in the small dialog: Show(50) shows "50"
        // with the coin icon. With a reward item but zero coins, the item appears alone: Show(0,
        // booster) shows the booster with "1". When both are given, the big dialog is used.
        if (boosterType == StartBoosterType.None && ticketRank == TournamentRank.None) ShowSmallDialog(coinAmount, StartBoosterType.None, TournamentRank.None);
        else if (coinAmount == 0) ShowSmallDialog(coinAmount, boosterType, ticketRank);
        else ShowBigDialog(coinAmount, boosterType, ticketRank);
    }

    public void Close()
    {
        if (!infoDialogIsShowing || currentShowDialog == null)
        {
            return;
        }

        infoDialogFiber.Terminate();
        // The close animation always starts from full scale, so a dialog that is still scaling in
        // jumps to full size before shrinking.
        infoDialogFiber.Start(InfoDialogCloseAnimation(currentShowDialog));
    }

    void ShowSmallDialog(int coinAmount, StartBoosterType boosterType = StartBoosterType.None, TournamentRank ticketRank = TournamentRank.None)
    {
        smallDialogItemAmount.text = coinAmount.ToString();
        // A booster wins over a ticket if both are passed, and either way the amount shown is "1",
        // replacing the coin count written just above.
        if (boosterType != StartBoosterType.None)
        {
            smallDialogIcon.SpriteName = Database.BoosterDatabase.GetStartBoosterInfo(boosterType).spriteName;
            smallDialogItemAmount.text = "1";
        }
        else if (ticketRank != TournamentRank.None)
        {
            smallDialogIcon.SpriteName = "Ticket" + ticketRank;
            smallDialogItemAmount.text = "1";
        }
        else
        {
            // Coins only: the icon goes back to coins after an earlier booster or ticket.
            smallDialogIcon.SpriteName = "Coin";
        }
        smallDialogIcon.CorrectAspect(AspectCorrection.Fit);

        infoDialogFiber.Start(InfoDialogAnimation(smallDialog));
    }

    void ShowBigDialog(int coinAmount, StartBoosterType boosterType = StartBoosterType.None, TournamentRank ticketRank = TournamentRank.None)
    {
        bigDialogCoinAmount.text = coinAmount.ToString();
        if (boosterType != StartBoosterType.None)
        {
            bigDialogBoosterIcon.SpriteName = Database.BoosterDatabase.GetStartBoosterInfo(boosterType).spriteName;
        }
        else if (ticketRank != TournamentRank.None)
        {
            bigDialogBoosterIcon.SpriteName = "Ticket" + ticketRank;
        }
        bigDialogBoosterIcon.CorrectAspect(AspectCorrection.Fit);

        infoDialogFiber.Start(InfoDialogAnimation(bigDialog));
    }

    IEnumerator InfoDialogAnimation(GameObject dialog)
    {
        if (infoDialogIsShowing)
        {
            yield break;
        }

        // The reset of infoDialogIsShowing is handed to the fiber here rather than placed at the
        // end, because Close terminates this fiber before its last lines run.
        yield return new Fibers.Fiber.OnExit(() => { infoDialogIsShowing = false; });
        infoDialogIsShowing = true;
        currentShowDialog = dialog;

        const float duration = 0.5f;
        dialog.SetActive(true);
        yield return FiberAnimation.ScaleTransform(dialog.transform, Vector3.zero, Vector3.one, Curves.viewSlideIn, duration);
        yield return FiberHelper.Wait(3.0f, FiberHelper.WaitFlag.StopOnMouseDown);
        yield return FiberAnimation.ScaleTransform(dialog.transform, Vector3.one, Vector3.zero, Curves.viewSlideOut, duration);
        dialog.SetActive(false);
    }

    IEnumerator InfoDialogCloseAnimation(GameObject dialog)
    {
        const float duration = 0.2f;
        yield return FiberAnimation.ScaleTransform(dialog.transform, Vector3.one, Vector3.zero, Curves.viewSlideOut, duration);
        dialog.SetActive(false);
    }
}
