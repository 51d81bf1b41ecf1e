/*
 * Shows one challenge chest's popup, either locked with its rewards and group progress or ready to
 * claim. ViewLoad reads rank, unlock flag and preceding level from the parameters and works out
 * canBeOpened. ViewWillAppear fills the rewards dictionary and builds the reward row or the ready
 * text from it. ClaimRewardCr later grants that same dictionary once the opening is accepted,
 * running on openChestFiber.
 */
using Fibers;
using Instantiator;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameServices;
using VelviNia.Foundation;
using UnityEngine;

public class ChallengeChestView : UIView
{
    public UILabel lockedDescription;
    public UILabel unlockedDescription;
    public GameObject pivotLocked;
    public GameObject pivotUnlocked;
    public GameObject rewardPrefab;
    public UIFlowLayout flowLayout;
    public SkeletonAnimation chest;
    public UILabel playerNumberStatus;
    public UILabel eventTimer;

    private int requiredPlayers;
    private int rank;
    private bool unlocked;
    private bool canBeOpened;
    private int numberOfRewards;
    private int followsAfterLevel;
    /// <summary>
    /// Keys are reward names that ClaimRewardCr resolves to boosters or tournament tickets; zero
    /// amounts stay in the dictionary but are skipped wherever it is read.
    /// </summary>
    private Dictionary<string, int> rewards = new Dictionary<string, int>();

    /// <summary>
    /// The level the chest follows is read as a gate index from that level's metadata, so the
    /// metadata must be GateMetaData or the cast throws.
    /// </summary>
    private int ChestIndex
    {
        get
        {
            LevelMetaData previousLevel = Database.ChallengeLevels.GetLevel(followsAfterLevel).LevelMetaData;
            return ((GateMetaData) previousLevel).gateIndex;
        }
    }

    /// <summary>
    /// Parameters are positional (rank, unlocked, followsAfterLevel) and each is optional; a
    /// missing one leaves its field at the default, such as rank 0.
    /// </summary>
    protected override void ViewLoad(object[] parameters)
    {
        if (parameters.Length > 0)
        {
            rank = (int) parameters[0];
        }
        if (parameters.Length > 1)
        {
            unlocked = (bool) parameters[1];
        }
        if (parameters.Length > 2)
        {
            followsAfterLevel = (int) parameters[2];
        }

        requiredPlayers = ChallengeManagerBase.Instance.GetRequiredPlayersForChestRank(rank);
        int otherPlayersCompleted = ChallengeManagerBase.Instance.GetOtherPlayersAtOrAfterLevel(requiredPlayers, ChestIndex).Count;
        // With 3 required and 2 others at or past the chest, 2 + 1 < 3 is false, so an unlocked
        // chest can be opened; with 1 other it cannot.
        canBeOpened = unlocked && !(otherPlayersCompleted + 1 < requiredPlayers); // + 1 means "And yourself"
    }

    protected override void ViewWillAppear()
    {
        // Because canBeOpened already requires unlocked, the locked pivot shows exactly when the
        // chest cannot be opened, and the unlocked pivot takes the opposite state.
        pivotLocked.SetActive(!unlocked || (unlocked && !canBeOpened));
        pivotUnlocked.SetActive(!pivotLocked.activeInHierarchy);

        ChallengeRewardConfig rewardsConfig = ChallengeManagerBase.Instance.GetRewardsForChestRank(rank);
        if (rewardsConfig != null)
        {
            rewards.Add("PiecePainter", rewardsConfig.PiecePainter);
            rewards.Add("PowerPieces", rewardsConfig.PowerPieces);
            rewards.Add("ExtraMoves", rewardsConfig.ExtraMoves);
            rewards.Add("ColorDestroyer", rewardsConfig.ColorDestroyer);
            rewards.Add("RadiusDestroyer", rewardsConfig.RadiusDestroyer);
            rewards.Add("TicketBronze", rewardsConfig.TicketBronze);
            rewards.Add("TicketSilver", rewardsConfig.TicketSilver);
            rewards.Add("TicketGold", rewardsConfig.TicketGold);
        }

        numberOfRewards = 0;
        foreach (KeyValuePair<string, int> kv in rewards)
        {
            if (kv.Value > 0)
            {
                numberOfRewards++;
            }
        }

        if (!canBeOpened)
        {
            // Padding shrinks as rewards grow but never below 5: one reward gives 5, four give 40
            // / 4 = 10, ten give 4, which is raised to 5.
            float padding = Mathf.Max(5, numberOfRewards > 1 ? 40f * (1f / (numberOfRewards)) : 0f);

            flowLayout.padding.x = padding;
            // Width is each prefab's width plus 10 per reward, plus padding between neighbours;
            // four rewards of width w with padding 10 give 4w + 40 + 30.
            flowLayout.GetElement().Size = new Vector2(rewardPrefab.GetElementSize().x * numberOfRewards + (10 * numberOfRewards) + (flowLayout.padding.x * (numberOfRewards - 1)), flowLayout.GetElementSize().y);

            int index = 0;
            foreach (KeyValuePair<string, int> kv in rewards)
            {
                if (kv.Value > 0)
                {
                    GameObject go = Instantiate(rewardPrefab);
                    go.GetComponent<TournamentReward>().Init(kv.Key, kv.Value);
                    go.transform.parent = flowLayout.transform;
                    go.transform.localPosition = Vector3.zero;
                    go.SetLayerRecursively(go.transform.parent.gameObject.layer);
                    go.name = index + "_Reward";
                    index++;
                }
            }

            flowLayout.Layout();

            // Ranks below 3 use their own number and higher ranks skip one, so rank 3 shows skin
            // "chest_4".
            chest.initialSkinName = "chest_" + (rank < 3 ? rank : rank + 1);
            chest.Reset();
            if (requiredPlayers > 0)
            {
                // The count in the text leaves out the player: 3 required reads "at least 2 other
                // players", 2 required reads "1 other player".
                lockedDescription.text = string.Format(L.Get("To claim the reward and {0}, you and at least {1} other {2} need to have reached the chest."),
                    ChallengeManagerBase.Instance.IsLastLevel(ChestIndex) ? L.Get("complete the Challenge") : L.Get("unlock the next levels"),
                    (requiredPlayers - 1), requiredPlayers > 2 ? L.Get("players") : L.Get("player"));

                // Player has not yet completed level, and is thus not included here.
                List<string> otherPlayers = ChallengeManagerBase.Instance.GetOtherPlayersAtOrAfterLevel(requiredPlayers, ChestIndex);
                // The player joins the shown total only once the chest is unlocked, so 2 others on
                // an unlocked chest gives "3/3".
                int playersToShow = unlocked ? otherPlayers.Count + 1 : otherPlayers.Count;
                playerNumberStatus.text = string.Format("{0}/{1}", playersToShow, requiredPlayers);
            }
        }
        else
        {
            if (requiredPlayers > 0)
            {
                unlockedDescription.text = L.Get("Wow! You and your friends are amazing! Get your reward here!");
                playerNumberStatus.text = L.Get("Ready!");
            }
        }
    }

    protected override void ViewDidAppear()
    {
    }

    protected override void ViewWillDisappear()
    {
        // Need to stop this to prevent already-destroyed views/nodes being accessed.
        openChestFiber.Terminate();
    }

    private Fiber openChestFiber = new Fiber();

    void Update()
    {
        if (!unlocked || !canBeOpened)
        {
            eventTimer.text = ChallengeManagerBase.Instance.GetTimeRemainingForChallengeAsString();
        }
        
    }

    private void ClaimReward(UIEvent e)
    {
        openChestFiber.Start(ClaimRewardCr());
    }

    /// <summary>
    /// The opening is confirmed with the server first; on error a message box is shown and the
    /// routine ends without granting anything or closing the view.
    /// </summary>
    private IEnumerator ClaimRewardCr()
    {
        object err = null;
        yield return ChallengeManagerBase.Instance.SubmitChestOpened(rank, error => { if (error != null) { err = error; }});
        if (err != null)
        {
            yield return UIViewManager.Instance.ShowView<MessageBoxView>( new object[] {
                L.Get("Sorry"), L.Get("There was a problem when trying to open the chest. Please try again later") } ).WaitForClose();
            yield break;
        }
        Analytics.Instance.LogChallengeChestOpened(rank);
        if (numberOfRewards > 0)
        {
            foreach (KeyValuePair<string, int> kv in rewards)
            {
                if (kv.Value > 0)
                {
                    // A key that maps to a booster adds boosters; otherwise the "Ticket" prefix is
                    // stripped and, if the rest names a TournamentRank, tickets of that rank are
                    // added, so "TicketGold" becomes "Gold". Each positive reward is also queued
                    // for the celebration view.
                    if (ManagerRepository.Get<BoostManager>().GetBoosterFromRewardString(kv.Key) != StartBoosterType.None)
                    {
                        ManagerRepository.Get<BoostManager>().AddBooster(ManagerRepository.Get<BoostManager>().GetBoosterFromRewardString(kv.Key), kv.Value);
                    }
                    else if (Enum.IsDefined(typeof(TournamentRank), kv.Key.Replace("Ticket", string.Empty)))
                    {
                        TournamentRank tournamentRank = (TournamentRank) Enum.Parse(typeof(TournamentRank), kv.Key.Replace("Ticket", string.Empty));
                        ManagerRepository.Get<TournamentManager>().AddTicketsToUser(tournamentRank, kv.Value);
                    }
                    ManagerRepository.Get<CelebrationManager>().AddRewardForCelebration(kv.Key, kv.Value);
                }
            }
            ManagerRepository.Get<CelebrationManager>().ShowCelebrationView(RewardType.ChallengeChestOpened, false);
        }
        // A claim closes with result 1, while Dismiss closes with 0.
        Close(1);
    }

    private void Dismiss(UIEvent e)
    {
        Close(0);
    }
}
