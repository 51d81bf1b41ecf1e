/*
 * Map dot for one challenge level. It shows the level's human number, its goal icon and one of
 * three state roots, judged against the manager's farthest completed level.
 */
using Synetro;
using Synetro.Gates;
using Synetro.UI;
using UnityEngine;

public class MasteryChallengeBusyBeeLevelDot : MapDotBase
{
    public UILabel lvlNumber;
    public GameObject enabledRoot;
    public GameObject disabledRoot;
    public GameObject completedRoot;
    public UISprite objectiveIcon;

    private int levelId = 0;

    [Instantiator.SerializeProperty]
    public override int LevelId
    {
        get { return levelId; }
        set
        {
            levelId = value;

            // The UI refresh is skipped outside play mode, so setting the id from serialized data
            // in the editor touches no manager.
            if (Application.isPlaying)
            {
                UpdateUI();
            }
        }
    }

    private LevelProxy LevelProxy
    {
        get { return MasteryChallengeManager.Instance.GetMasteryChallengeDatabase.GetLevel(LevelId); }
    }

    /// <summary>
    /// With farthest completed 2, levels 0 to 2 are completed, level 3 is unlocked but open, and
    /// levels 4 and up are disabled. UpdateUI activates exactly one root.
    /// </summary>
    public override bool IsUnlocked
    {
        get { return levelId <= MasteryChallengeManager.Instance.GetFarthestCompletedLevel + 1; }
    }

    public override bool IsCompleted
    {
        get { return levelId <= MasteryChallengeManager.Instance.GetFarthestCompletedLevel; }
    }

    public override void Initialize()
    {
        UpdateUI();
    }

    public override void UpdateUI()
    {
        lvlNumber.text = LevelProxy.HumanNumber.ToString();

        enabledRoot.SetActive(IsUnlocked && !IsCompleted);
        completedRoot.SetActive(IsCompleted);
        disabledRoot.SetActive(!IsUnlocked);

        objectiveIcon.SpriteName = Database.GoalsDatabase.GetSpriteNameForGoalType(((this.LevelProxy.LevelMetaData as NormalLevelMetaData).goalType), LevelDifficulty.Normal);
    }
}
