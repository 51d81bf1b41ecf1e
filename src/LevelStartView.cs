/*
 * Fills in the level start screen for the level passed as LevelFlowParameters, building on the
 * base view's labels and booster buttons. ViewLoad runs the base setup first, then replaces the
 * objective text based on stars or level type, toggles the star, gate and daily quest sections and
 * spawns the goal characters. ViewWillAppear adds the hot streak animation and at most one
 * leaderboard, which ViewDidAppear initializes and ViewWillDisappear stops. The close button is
 * hidden on the level numbered 2 while it is still the farthest unlocked one, and that check
 * reruns when user settings sync.
 */
using System.Collections.Generic;
using VelviNia.Foundation;
using UnityEngine;
using static GameFlow;
using VelviNia.PuzzleGame.HotStreak;
using VelviNia.FeatureManager;
using VelviNia.PuzzleGame.MainLevels;
using UnityEngine.Assertions;


public class LevelStartView : LevelStartViewBase
{
    /// <summary>
    /// Names the results passed to Close by the base view: DismissClicked closes with 0 and
    /// StartClicked with 1.
    /// </summary>
    public enum LevelStartViewReturnAction { Back = 0, Play = 1 }

    [SerializeField] private GameObject closeButton;
    [SerializeField] private UISprite[] stars;
    [SerializeField] private GameObject gatePivot;
    [SerializeField] private GameObject starsPivot;
    [SerializeField] private GameObject dailyQuestPivot;
    [SerializeField] private List<LevelScoreListBase> leaderBoards;
    [SerializeField] private Transform leaderboardPivot;
    [SerializeField] private SkeletonAnimation hotStreakSkeletonAnimationPrefab;
    [SerializeField] private Transform hotStreakSpinePivot;
    [SerializeField] private Transform valvavanPivot;
    [SerializeField] private Transform secondCharacterPivot;
    
    int tournamentLeaderboardId;
    LevelScoreListBase instanceLeaderboard;
    LevelProxy levelProxy;
    protected override void ViewLoad(params object[] parameters)
    {
        // Must run first: the base sets data and an objective text that the branches below
        // overwrite.
        base.ViewLoad(parameters);
		levelProxy = data.levelProxy;
        Level lvl = data.levelProxy.LevelAsset as Level;
		
		int numStars = data.numberOfStars;
        int prevPoints = data.previousPoints;

        // Shows the first numStars of the three star sprites; stars needs at least three entries.
        for( int i = 0; i < 3; i++ )
        {
            stars[i].gameObject.SetActive(i < numStars);
        }
        
        
        if (numStars >= 3)
        {
            objectiveLabel.text = string.Format(L.Get("Your Best: {0}"), prevPoints);
        }
        else if( numStars > 0 )
        {
        	// StarThresholds[numStars] is the score for the next star, so one earned star reads
        	// index 1; hard points levels add goalAmountToAd, so a threshold of 5000 with 1000
        	// added reads 6000.
        	var nextStar = (levelProxy.LevelDifficulty == LevelDifficulty.Hard && lvl.goalType == GoalType.Points) ? (levelProxy.StarThresholds[numStars] + lvl.hardLevelParameters.goalAmountToAd) : levelProxy.StarThresholds[numStars];
        	objectiveLabel.text = string.Format( L.Get( "Next Star: {0}" ), nextStar );
        }
        else
		{
			// Without stars the goal text is shown, with the hard-mode amount on hard levels.
			objectiveLabel.text = string.Format(Database.GoalsDatabase.GetTextForGoalType(lvl.goalType), (levelProxy.LevelDifficulty == LevelDifficulty.Hard) ? lvl.GoalAmountHardMode : lvl.goalAmount);
		}
	
		// Gate levels override whichever text was chosen above, always with the normal goal
		// amount.
		if (data.levelType == LevelType.Gate)
        {
            objectiveLabel.text = string.Format(Database.GoalsDatabase.GetTextForGoalType(GoalType.Gate), lvl.goalAmount);
        }

        gatePivot.SetActive(data.levelType == LevelType.Gate);
        starsPivot.SetActive(!(data.levelType == LevelType.Gate));

	    dailyQuestPivot.SetActive(false);

        // Daily quests hide every section set above, the title included.
        if (data.levelType == LevelType.DailyQuest)
        {
            dailyQuestPivot.SetActive(true);
            gatePivot.SetActive(false);
            starsPivot.SetActive(false);
            titleLabel.gameObject.SetActive(false);
        }

        SetValvavanAnimation(lvl.goalType);
        SetCharacterForGoal(lvl.goalType);
        CheckIfCloseButtonEnabled();
    }

    void CheckIfCloseButtonEnabled()
    {
        // Close is hidden only when this level is numbered 2 and is also the farthest unlocked
        // level; every other level gets the button.
        if (levelProxy.HumanNumber == 2)// first level
        {
            int farthestHumanNumber = VelviNia.PuzzleGame.MainLevels.MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber();

            if (farthestHumanNumber == 2)// can't close if on level 2 and still gaze at first board
            {
                closeButton.SetActive(false);
            }
            else
            {
                closeButton.SetActive(true);
            }

        }
        else
        {
            closeButton.SetActive(true);
        }
    }

    private void SetValvavanAnimation(GoalType goalType)
    {
        var valvavan = Database.GoalsDatabase.GetValvavanForGoalType(goalType);

        if (valvavan == null)
            return;

        // The optional prefab is parented without keeping its world position and is centred on the
        // pivot.
        GameObject valvavanInstance = Instantiate(valvavan);
        valvavanInstance.transform.SetParent(valvavanPivot, false);
        valvavanInstance.transform.localPosition = Vector3.zero;

        // Goal types not listed below keep the plain Idle animation.
        string animation = "Idle";

        switch (goalType)
        {
            case GoalType.Points:
                animation = "Objetive_Banner_Idle_Points";
                break;

            case GoalType.CollectDropPieces:
                animation = "Objetive_Banner_Idle_Drop_Piece";
                break;

            case GoalType.RemoveWaffles:
                animation = "Objetive_Banner_Idle_Special_Tile";
                break;

            case GoalType.FreePieces:
                animation = "Objetive_Banner_Idle_Trapped_Piece";
                break;

            case GoalType.RemoveJumperMonsters:
                animation = "Objetive_Banner_Idle_Jumper_Monster";
                break;

            case GoalType.CollectPieces:
                animation = "Objetive_Banner_Idle_Collect_Pieces";
                break;
        }

        SkeletonAnimation skeletonAnimation = valvavanInstance.GetComponent<SkeletonAnimation>();
        skeletonAnimation.PlayAnimation(0, animation, true);
    }

    private void SetCharacterForGoal(GoalType goalType)
    {
        var second = Database.GoalsDatabase.GetCharacterForGoalType(goalType);

        if (second != null)
        {
            var secondInstance = Instantiate(second);
            secondInstance.transform.SetParent(secondCharacterPivot, false);
            secondInstance.transform.localPosition = Vector3.zero;
        }
    }

    protected override void ViewWillAppear()
    {
        ShowHotStreakIfAvailable();

        // We do currently not have mixed leaderboards, so we only initialize one leaderboard per view
        LevelScoreListBase instance = leaderBoards.Find(l => l.leaderboardTypeTags.Contains(data.levelType));
        if (instance != null)
        {
            // Created at the pivot's world pose, then parented, put on the pivot's layer
            // throughout and reset to unit scale so it lays out at the pivot's size.
            instanceLeaderboard = Instantiate(instance, leaderboardPivot.position, leaderboardPivot.rotation);
            instanceLeaderboard.transform.parent = leaderboardPivot;
            instanceLeaderboard.gameObject.SetLayerRecursively(leaderboardPivot.gameObject.layer);
            instanceLeaderboard.transform.localScale = Vector3.one;
            instanceLeaderboard.GetElement().SetSizeAndDoLayout(leaderboardPivot.GetElementSize());
        }

        // Removed either by the handler itself after the first sync or in ViewWillDisappear.
        ManagerRepository.Get<UserSettingsManager>().SettingsSynced += OnSettingsSynced;
    }

    private void OnSettingsSynced(UserSettingsManager settingsManager)
    {
        // Unsubscribing here makes the close button check rerun only once; the second removal in
        // ViewWillDisappear is then harmless, because removing a delegate that is not subscribed
        // does nothing.
        ManagerRepository.Get<UserSettingsManager>().SettingsSynced -= OnSettingsSynced;

        CheckIfCloseButtonEnabled();
    }

    private void ShowHotStreakIfAvailable()
    {
        HotStreakManager hotStreakManager = FeatureManager.GetFeatureHandler<HotStreakManager>();

        // Only normal levels with an active streak that still has time left show the animation.
        if (levelProxy.IsNormalLevel() && hotStreakManager.IsHotStreakActive && hotStreakManager.SecondsLeft > 0)
        {
            SkeletonAnimation hotStreakSkeleton
                = Instantiate(hotStreakSkeletonAnimationPrefab);
            hotStreakSkeleton.transform.parent = hotStreakSpinePivot;
            hotStreakSkeleton.transform.localPosition = Vector3.zero;
            hotStreakSkeleton.gameObject.layer = hotStreakSpinePivot.gameObject.layer;
            // Progress picks one of seven idle animations; it is clamped, so 9 plays Idle_6 and -1
            // plays Idle_0.
            string animName = "Idle_" + Mathf.Clamp(hotStreakManager.Progress, 0, 6);
            hotStreakSkeleton.AnimationName = animName;
        }
    }

    protected override void ViewDidAppear()
    {
        base.ViewDidAppear();
        // Unity's object test is false both for null and for a destroyed instance; initialization
        // waits until the view has appeared.
        if (instanceLeaderboard)
        {
            instanceLeaderboard.Initialize(data.levelIndex);
        }
    }

    protected override void ViewWillDisappear()
    {
        if (instanceLeaderboard)
        {
            instanceLeaderboard.StopFibers();
        }

        ManagerRepository.Get<UserSettingsManager>().SettingsSynced -= OnSettingsSynced;
    }


    void CheatClicked(UIEvent e)
    {
    }
}
