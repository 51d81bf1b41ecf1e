/*
 * Map dot for a challenge chest: it replaces the level dot's UI with a chest skin, animation and
 * player-count status. Unlock and completion come from the user's highest completed level and
 * highest opened chest. The count compares players at or past the preceding level with the number
 * the chest's rank requires. GetChestInformation packs rank, unlock flag and preceding index in
 * the order ChallengeChestView.ViewLoad reads them.
 */
using System.Collections.Generic;
using Fibers;
using Instantiator;
using UnityEngine;

public class ChallengeGateDot : ChallengeLevelDot
{
    [SerializeProperty]
    public int Rank { get; set; }
    [SerializeField] SkeletonAnimation chest;
    [SerializeField] private UILabel playerNumberStatus;

    public override bool IsUnlocked
    {
        // Reads levelProxy, which UpdateUI assigns before it checks this property.
        get { return ChallengeManagerBase.Instance.PublicState.UserEntry.HighestLevelCompleted >= DotId - levelProxy.HumanNumber; }
    }

    public override bool IsCompleted
    {
        get { return ChallengeManagerBase.Instance.PublicState.UserEntry.HighestChestOpened >= Rank; }
    }

    public override void UpdateUI()
    {
        levelProxy = Database.ChallengeLevels.GetLevel(DotId);
        Rank = Database.ChallengeLevels.GetChestRankFromIndex(DotId);

        chest.initialSkinName = "chest_" + (Rank < 3 ? Rank : Rank + 1);
        chest.Reset();

        lvlNumber.text = string.Empty;

        // The preceding dot holds the gate index other players must have reached for this chest.
        LevelMetaData previousLevel = Database.ChallengeLevels.GetLevel(DotId - 1).LevelMetaData;
        int followsAfterLevel = ((GateMetaData) previousLevel).gateIndex;
        int requiredPlayers = ChallengeManagerBase.Instance.GetRequiredPlayersForChestRank(Rank);
        // Player has not yet completed level, and is thus not included here.
        List<string> otherPlayers = ChallengeManagerBase.Instance.GetOtherPlayersAtOrAfterLevel(requiredPlayers, followsAfterLevel);
        // The shown count is capped at the requirement, so 5 others against 3 required shows 3,
        // and an unlocked chest at its requirement reads "Claim!".
        int playersToShow = IsUnlocked ? Mathf.Min(otherPlayers.Count + 1, requiredPlayers) : Mathf.Min(otherPlayers.Count, requiredPlayers);

        if (IsCompleted)
        {
            chest.PlayAnimation(0, "open cycle");
            playerNumberStatus.text = L.Get("Claimed!");
        }
        else if (IsUnlocked)
        {
            chest.PlayAnimation(0, "rumble");
            playerNumberStatus.text = (playersToShow >= requiredPlayers) ? L.Get("Claim!") : string.Format("{0}/{1}", playersToShow, requiredPlayers);
        }
        else
        {
            // Locked chests play the same animation as unlocked ones, differing only in the false
            // argument.
            chest.PlayAnimation(0, "rumble", false);
            playerNumberStatus.text = string.Format("{0}/{1}", playersToShow, requiredPlayers);
        }
    }

    public bool HasEnoughPeopleInOrderToOpen()
    {
        LevelMetaData previousLevel = Database.ChallengeLevels.GetLevel(DotId - 1).LevelMetaData;
        int followsAfterLevel = ((GateMetaData)previousLevel).gateIndex;
        int requiredPlayers = ChallengeManagerBase.Instance.GetRequiredPlayersForChestRank(Rank);
        // Player has not yet completed level, and is thus not included here.
        List<string> otherPlayers = ChallengeManagerBase.Instance.GetOtherPlayersAtOrAfterLevel(requiredPlayers, followsAfterLevel);
        // Once unlocked, the local player counts, as in UpdateUI.
        int playersToShow = IsUnlocked ? otherPlayers.Count + 1 : otherPlayers.Count;
        return playersToShow >= requiredPlayers;
    }

    public object[] GetChestInformation()
    {
        return new object[] { Rank, IsUnlocked, DotId - 1 }; // followsAfterLevel is dotId - 1 (the dotId of the gate always follows a normal challenge level.
    }
}
