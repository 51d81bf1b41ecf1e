/*
 * Lets the player pick a tournament tier and join it. On load a refresh fiber asks the cloud
 * manager for tournament status. A per-frame update fiber then keeps one of five state panels
 * visible and the countdown current, and hands back to a fresh refresh once the tournament ends.
 * Tier choices reach HandleRankSelected, which updates the labels and slides the ticket panel
 * while the parent view animates its own rank change. Joining spends a ticket only after the
 * server accepts, plays a ticket animation and closes with success, and all fibers are stopped
 * when the view disappears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Synetro;
using Synetro.TilePuzzleEngine.ResultActions;
using VelviNia.Foundation;
using VelviNia.PuzzleGameLogic.ResourceHandling;
using VelviNia.PuzzleGameLogic.Views;
using Fibers;
using UnityEngine;

public class TournamentSelectView : UIView
{
    private TournamentManager tournamentManager;
    private TournamentCloudManager tournamentCloudManager;

    [SerializeField]
    private UILabel rankName;

    [SerializeField]
    private UISprite rankIcon;

    [SerializeField]
    private UILabel timerCountdown1;

    [SerializeField]
    private UILabel timerCountdown2;

    [SerializeField]
    private UIInstantiator ticketPanel;

    [SerializeField]
    private Transform ticketPanelAnchor;

    [SerializeField]
    private UISprite rankCostIcon;

    [SerializeField]
    private UIInstantiator rankGridButtons;

    [SerializeField]
    private List<UIFontStyle> rankFontStyles;

    [SerializeField]
    private AnimationCurve ticketAnimationCurve;

    [SerializeField]
    private GameObject unjoinablePivot;

    [SerializeField]
    private GameObject unjoinableUserWillBeNotifiedPivot;

    [SerializeField]
    private GameObject joinablePivot;

    [SerializeField]
    private GameObject loadingPivot;

    [SerializeField]
    private GameObject loadingFailedPivot;

    [SerializeField]
    private Transform tournamentRankRoot;
            
    [SerializeField]
    private GameObject particles;

    private TournamentView parentView;

    /// <summary>
    /// Tier currently shown, read by the ticket panel, info, shop and join steps; it starts at
    /// Bronze, and ShowHighestJoinableTournament initializes the ticket panel and rank label from
    /// it.
    /// </summary>
    private TournamentRank rank = TournamentRank.Bronze;

    /// <summary>
    /// Four separate fibers let a refresh, the status loop, a join and the ticket-panel slide be
    /// started and stopped independently; animationFiber being terminated is how other methods tell
    /// that no slide is running.
    /// </summary>
    private readonly Fiber refreshFiber = new Fiber();
    private readonly Fiber updateFiber = new Fiber();
    private readonly Fiber joinFiber = new Fiber();
    private readonly Fiber animationFiber = new Fiber();

    /// <summary>
    /// Seconds for a tier switch, passed to the parent view and split in half between the ticket
    /// panel's slide out and slide in.
    /// </summary>
    private float rankSwitchAnimationDuration = 1.0f;

    private bool viewInitialized;

    protected override void ViewLoad(object[] parameters)
    {
        tournamentManager = ManagerRepository.Get<TournamentManager>();
        tournamentCloudManager = ManagerRepository.Get<TournamentCloudManager>();

        refreshFiber.Start(RefreshTournamentState());

        // The first parameter must be the owning TournamentView, since HandleRankSelected forwards
        // tier changes to it.
        parentView = (TournamentView) parameters[0];
        ShowHighestJoinableTournament();
    }

    /// <summary>
    /// Shows exactly the given pivot and hides the other four, so passing any other object hides
    /// them all; the tier grid root is visible only together with the joinable pivot.
    /// </summary>
    public void EnablePivot(GameObject pivot)
    {
        unjoinablePivot.SetActive(pivot == unjoinablePivot);
        unjoinableUserWillBeNotifiedPivot.SetActive(pivot == unjoinableUserWillBeNotifiedPivot);
        joinablePivot.SetActive(pivot == joinablePivot);
        loadingPivot.SetActive(pivot == loadingPivot);
        loadingFailedPivot.SetActive(pivot == loadingFailedPivot);

        if (pivot == joinablePivot)
        {
            tournamentRankRoot.gameObject.SetActive(true);
        }
        else
        {
            tournamentRankRoot.gameObject.SetActive(false);
        }
    }

    private IEnumerator RefreshTournamentState()
    {
        // Stops the status loop first so it cannot swap pivots while loading is shown.
        updateFiber.Terminate();

        EnablePivot(loadingPivot);

        object error = null;
        // Waits for the cloud status; the callback stores any error, which is then checked
        // together with TournamentValid.
        yield return tournamentCloudManager.UpdateStatus(err => error = err);

        if (error != null || !tournamentCloudManager.TournamentValid)
        {
            EnablePivot(loadingFailedPivot);
        }
        else if(tournamentCloudManager.TournamentJoined)
        {
            // Already in a tournament, so there is nothing to select and the view closes as a
            // success.
            Close(Result.Success);
        }
        else
        {
            updateFiber.Start(UpdateUIState());
        }
    }

    public void RetryClicked(UIEvent e)
    {
        refreshFiber.Start(RefreshTournamentState());
    }

    private IEnumerator UpdateUIState()
    {
        while (true)
        {
            if (tournamentCloudManager.TournamentOpen)
            {
                // Pivots switch only when not already showing, so the loop does not re-toggle
                // objects every frame.
                if (!joinablePivot.activeSelf)
                {
                    EnablePivot(joinablePivot);
                }
            }
            else if (tournamentCloudManager.TournamentEnded)
            {
                // An ended tournament hands over to a fresh status refresh; if a refresh is still
                // running, the failed pivot is shown instead of starting a second one.
                updateFiber.Terminate();

                if (refreshFiber.IsTerminated)
                {
                    refreshFiber.Start(RefreshTournamentState());
                }
                else
                {
                    EnablePivot(loadingFailedPivot);
                }
            }
            else
            {
                // Closed but not ended: the pivot depends on whether the player already asked to
                // be notified (see NotifyMeWhenTournamentIsJoinalbe).
                if (tournamentManager.UserWillBeNotifiedWhenTournamentIsJoinable)
                {
                    if (!unjoinableUserWillBeNotifiedPivot.activeSelf)
                    {
                        EnablePivot(unjoinableUserWillBeNotifiedPivot);
                    }
                }
                else
                {
                    if (!unjoinablePivot.activeSelf)
                    {
                        EnablePivot(unjoinablePivot);
                    }
                }

                // Counts down to TournamentUtcEndTime while joining is closed. A time already past
                // is clamped to zero, so the label reads 00:00:00 instead of negative parts.
                // Example: 1h 5m 9s left shows "01:05:09"; whole days count as hours.
                var endTime = tournamentCloudManager.TournamentUtcEndTime;
                var diff = endTime - DateTime.UtcNow;
                if (diff.TotalMilliseconds < 0)
                {
                    diff = new TimeSpan();
                }

                var text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)diff.TotalHours, diff.Minutes, diff.Seconds);
                timerCountdown1.text = text;
                timerCountdown2.text = text;
            }

            // Runs once per frame until the fiber is terminated.
            yield return null;
        }
    }

    protected override void ViewWillDisappear()
    {
        // Stops every fiber so no loop keeps updating labels or starts a join after the view is
        // gone.
        refreshFiber.Terminate();
        updateFiber.Terminate();
        joinFiber.Terminate();
        animationFiber.Terminate();
    }

    private void TournamentInfoButtonClicked(UIEvent e)
    {
        HandleRankInfoRequested();
    }

    private void HandleRankSelected(TournamentRank rank)
    {
        // Locked tiers open the locked-tier view and leave the current selection unchanged.
        if (!tournamentManager.IsTournamentRankUnlocked(rank))
        {
            UIViewManager.Instance.ShowView<TournamentLockedView>(rank);
            return;
        }

        // Selections are ignored while the ticket panel is still sliding, which keeps rank and the
        // panel in step.
        if (!animationFiber.IsTerminated)
        {
            return;
        }

        if (this.rank != rank)
        {
            parentView.ChangeTournamentRank(rank, rankSwitchAnimationDuration);
            // A tier picked in the grid slides the ticket panel over to it; the first pick at load
            // is shown at once.
            if (this.rank != TournamentRank.None)
            {
                animationFiber.Start(AnimateTicketPanel());
            }
        }

        this.rank = rank;
        rankName.text = tournamentManager.GetRankAsString(rank);
        rankIcon.SpriteName = tournamentManager.GetRankMedalSpriteName(rank);
        // Sprite and font names are built from the enum name, e.g. Gold gives "TicketGold" and
        // "TournamentGold"; without a matching font style the label keeps its current one.
        rankCostIcon.SpriteName = "Ticket" + rank;
        UIFontStyle fontStyle = rankFontStyles.Find(f => f.name == "Tournament" + rank);

        if (fontStyle)
        {
            rankName.fontStyle = fontStyle;
        }
    }

    private IEnumerator AnimateTicketPanel()
    {
        // The anchor marks the panel's resting place, so the panel returns there rather than to
        // wherever it was when the slide began.
        Vector3 startPosition = ticketPanelAnchor.position;
        // Slides the panel out to x = Screen.width + 400 in half the switch duration, keeping y
        // and z.
        yield return FiberAnimation.MoveTransform(
            ticketPanel.transform,
            ticketPanel.transform.position,
            new Vector3(Screen.width + 400, ticketPanel.transform.position.y, ticketPanel.transform.position.z),
            Database.Curves.viewSlideOut,
            rankSwitchAnimationDuration / 2f);
        // Rebuilt while off screen; by then HandleRankSelected has stored the new tier in rank.
        ticketPanel.GetInstance<TicketPanel>().Init(rank);

        yield return FiberAnimation.MoveTransform(
            ticketPanel.transform,
            ticketPanel.transform.position,
            startPosition,
            Database.Curves.viewSlideIn,
            rankSwitchAnimationDuration / 2f);
    }

    private void HandleRankInfoRequested()
    {
        UIViewManager.Instance.ShowView<TournamentInfoView>(rank);
    }

    private void DismissClicked(UIEvent e)
    {
        Close(Result.Back);
    }

    private void JoinButtonClicked(UIEvent e)
    {
        // Joining waits until no tier slide is running, so the join uses the tier on screen.
        if (!animationFiber.IsTerminated)
        {
            return;
        }

        joinFiber.Start(HandleUserWantsToJoinTournament());
    }

    private void TicketPanelClicked(UIEvent e)
    {
        UIViewManager.Instance.ShowView<TicketShopView>(rank);
    }

    private void NotifyMeWhenTournamentIsJoinalbe(UIEvent e)
    {
        tournamentManager.NotifyUserWhenTournamentIsJoinable();
    }

    /// <summary>
    /// Picks the grid's starting tier: the highest unlocked tier the player holds tickets for, else
    /// the highest unlocked of Silver and Gold, with Bronze as the fallback. Example: 0 Gold and 2
    /// Silver tickets with Silver unlocked gives Silver; no tickets with Gold unlocked gives Gold.
    /// </summary>
    private void ShowHighestJoinableTournament()
    {
        TournamentRank highestRank = TournamentRank.None;

        //check if user has tickets and is already unlocked for a tournament
        if (tournamentManager.GoldTickets > 0 && tournamentManager.IsTournamentRankUnlocked(TournamentRank.Gold))
        {
            highestRank = TournamentRank.Gold;
        }

        else if (tournamentManager.SilverTickets > 0 && tournamentManager.IsTournamentRankUnlocked(TournamentRank.Silver))
        {
            highestRank = TournamentRank.Silver;
        }

        else if (tournamentManager.BronzeTickets > 0 && tournamentManager.IsTournamentRankUnlocked(TournamentRank.Bronze))
        {
            highestRank = TournamentRank.Bronze;
        }

        //user has no tickets, show highest already unlocked tournament
        else
        {
            highestRank = TournamentRank.Bronze;
            highestRank = tournamentManager.IsTournamentRankUnlocked(TournamentRank.Silver)
                ? TournamentRank.Silver
                : highestRank;
            highestRank = tournamentManager.IsTournamentRankUnlocked(TournamentRank.Gold)
                ? TournamentRank.Gold
                : highestRank;
        }

        TournamentRankGrid grid = rankGridButtons.GetInstance<TournamentRankGrid>();
        // The grid receives HandleRankSelected as its selection callback, the starting tier and
        // the unlock check.
        grid.Init(HandleRankSelected, highestRank,
            tournamentRank => tournamentManager.IsTournamentRankUnlocked(tournamentRank));
        ticketPanel.GetInstance<TicketPanel>().Init(rank);
        rankName.text = tournamentManager.GetRankAsString(rank);
    }

    private IEnumerator AnimateTicketOnJoin()
    {
        // Flies a ticket from its slot in the panel to the cost icon; both ends get z lowered by
        // 5, and the scale stays 1 throughout.
        Vector3 sourcePos = ticketPanel.GetInstance<TicketPanel>().GetTicketPositionForRank(rank);
        Vector3 destPos = rankCostIcon.transform.position;
        sourcePos.z -= 5.0f;
        destPos.z -= 5.0f;

        Vector3 scaleSource = new Vector3(1, 1, 1);
        Vector3 scaleDest = new Vector3(1, 1, 1);

        // The prefab path comes from the enum name, e.g. "Tournament/SilverTicket"; if it is
        // missing, the animation is skipped and the join still completes.
        GameObject prefab = Resources.Load<GameObject>("Tournament/" + rank + "Ticket");
        if (prefab != null)
        {
            GameObject go =
                UnityEngine.Object.Instantiate(prefab);
            // Destroyed once the parallel 0.5 s move and scale finish, or when the join stops.
            yield return new Fiber.OnExit(() => Destroy(go));
            go.SetLayerRecursively(gameObject.layer);
                
            Database.Sounds.boosterReceived.Play();
            yield return FiberHelper.RunParallel(
                FiberAnimation.MoveTransform(go.transform, sourcePos, destPos, ticketAnimationCurve, 0.5f),
                FiberAnimation.ScaleTransform(go.transform, scaleSource, scaleDest, ticketAnimationCurve, 0.5f));
        }
    }
                    
    private IEnumerator HandleUserWantsToJoinTournament()
    {
        // Without a ticket the shop opens and the join waits for it to close; the second check
        // ends the join if the player still has none.
        if (!tournamentManager.HasTicketsForTournament(1, rank))
        {
            yield return UIViewManager.Instance.ShowView<TicketShopView>(rank).WaitForClose();
        }

        if (!tournamentManager.HasTicketsForTournament(1, rank))
            yield break;

        var viewState = UIViewManager.Instance.ShowView<ProgressView>(L.Get("Joining Tournament"));

        object error = null;
        // The tier is cast to the cloud manager's type, which relies on both enums sharing numeric
        // values.
        yield return tournamentCloudManager.Join((TournamentCloudManager.Type)rank, err => error = err);
        // The progress view is closed and awaited before any result or message is shown.
        viewState.View.Close(0);
        yield return viewState.WaitForClose();

        if (error == null)
        {
            // The ticket is removed once the server join succeeds, before the animation. A failed
            // join keeps the ticket and leaves this view open.
            tournamentManager.RemoveTicketFromUser(1, rank);
            yield return AnimateTicketOnJoin();
            Close(Result.Success);
        }
        else
        {
            yield return UIViewManager.Instance.ShowView<MessageBoxView>(
                L.Get("Unable to join"),
                L.Get("It was not possible to join the tournament right now. Please try again later."),
                L.Get("Ok")).WaitForClose();
        }
    }
}
