/*
 * Map dot for a normal challenge level: UpdateUI resolves the dot's level, takes its LevelId from
 * the gate index and shows the completed, enabled or disabled root with a number and an objective
 * icon. Unlock compares LevelId with the highest unlocked challenge level, and completion with the
 * user's highest completed level.
 */
using VelviNia.PuzzleEngine;
using VelviNia.Foundation;
using VelviNia.Validation;
using UnityEngine;
using Instantiator;
using Instantiator.Components.Behaviours.Rendering;
using VelviNia.Consent;
using VelviNia.Piglet.ChallengeEvent;
using VelviNia.Piglet.Promos;
using VelviNia.Piglet.Promos.Gui;
using GameServices;
using Fibers;
using ChallengeError = VelviNia.Piglet.ChallengeEvent.ChallengeError;

public class ChallengeLevelDot: MapDotBase
{
    [SerializeField]
    protected UILabel lvlNumber;

    [SerializeField]
    protected GameObject completedRoot;

    [SerializeField, OptionalSerializedField]
    protected GameObject enabledRoot;

    [SerializeField, OptionalSerializedField]
    protected GameObject disabledRoot;

    [SerializeField, OptionalSerializedField]
    protected UISprite objectiveIcon;

    [SerializeProperty]
    public override int LevelId { get; set; }
    [SerializeProperty]
    public int DotId { get; set; }

    public LevelProxy levelProxy;

    public override bool IsUnlocked
    {
        get { return LevelId <= ChallengeManagerBase.Instance.HighestLevelUnlocked; }
    }

    public override bool IsCompleted
    {
        get { return ChallengeManagerBase.Instance.PublicState.UserEntry.HighestLevelCompleted >= LevelId; }
    }

    /// <summary>
    /// UpdateUI is virtual, so a subclass such as ChallengeGateDot runs its own version here.
    /// </summary>
    public override void Initialize()
    {
        UpdateUI();
    }

    public override void UpdateUI()
    {
        // The button carries the dot id, not the level id.
        this.GetButton().payload = DotId;
        var challengeLevel = Database.ChallengeLevels.GetLevel(DotId);

        LevelId = ((GateMetaData) challengeLevel.LevelMetaData).gateIndex;
        completedRoot.SetActive(IsCompleted);
        if (!IsCompleted)
        {
            enabledRoot.SetActive(IsUnlocked);
            disabledRoot.SetActive(!IsUnlocked);
        }
        else
        {
            completedRoot.SetActive(true);
            enabledRoot.SetActive(false);
            disabledRoot.SetActive(false);
        }
        // The number is one-based, so gate index 0 reads "1".
        lvlNumber.text = (LevelId + 1).ToString();

        levelProxy = Database.ChallengeLevels.GetChallengeLevel(DotId);

        // The level found here must carry NormalLevelMetaData or the dot throws; objectiveIcon is
        // optional and skipped when unset.
        if (!(levelProxy.LevelMetaData is NormalLevelMetaData))
        {
            throw new System.Exception("Challenge levels can be only have NormalLevelMetaData");
        }
        NormalLevelMetaData meta = levelProxy.LevelMetaData as NormalLevelMetaData;

        if (objectiveIcon != null)
        {
            objectiveIcon.SpriteName = Database.GoalsDatabase.GetSpriteNameForGoalType(meta.goalType, LevelDifficulty.Normal);
        }
    }
}
