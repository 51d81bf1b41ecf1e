/*
 * Shared base for level start screens: ViewLoad takes the LevelFlowParameters, fills in the title,
 * objective and icon and prepares three start booster buttons. Tapping a booster toggles it when
 * one is owned; otherwise it opens the purchase view and selects the booster after a successful
 * purchase. StartClicked copies every selected booster into the flow parameters and closes with 1,
 * while DismissClicked closes with 0.
 */
using System.Collections;
using System.Collections.Generic;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;
using UnityEngine;
using static GameFlow;

public class LevelStartViewBase : UIView
{
	[SerializeField]
	protected UILabel titleLabel;
	[SerializeField]
	protected UILabel objectiveLabel;
	[SerializeField]
	protected UILabel selectBoostersLabel;
	[SerializeField]
	protected UISprite objectiveIcon;
	[SerializeField]
	protected UIInstantiator[] boostButtons;

	protected LevelFlowParameters data;

	protected override void ViewLoad(params object[] parameters)
	{
		// The first parameter must be LevelFlowParameters; it is kept in data for the click
		// handlers and subclasses.
		data = (LevelFlowParameters)parameters[0];
		Initialize(data.levelProxy);
	}

	void Initialize(LevelProxy levelProxy)
	{
		// These defaults apply when the level asset is not a Level: a points goal, amount 0 and no
		// tutorial, so the boosters are not tutorial-locked.
		GoalType goalType = GoalType.Points;
		int goalAmount = 0;
		int numberOfTutorialStep = 0;
		Level level = levelProxy.LevelAsset as Level;

		if (level != null)
		{
			goalType = level.goalType;
			goalAmount = (levelProxy.LevelDifficulty == LevelDifficulty.Hard) ? level.GoalAmountHardMode : level.goalAmount;
			numberOfTutorialStep = (levelProxy.LevelMetaData as NormalLevelMetaData).numTutorialSteps;
		}

        titleLabel.text = data.titleText;
		objectiveLabel.text = string.Format(Database.GoalsDatabase.GetTextForGoalType(goalType), goalAmount);
        // The icon always uses the Normal difficulty sprite, even on hard levels.
        objectiveIcon.SpriteName = Database.GoalsDatabase.GetSpriteNameForGoalType(goalType, LevelDifficulty.Normal);

		// A free boost video is requested only for levels without tutorial steps.
		if (numberOfTutorialStep == 0 )
		{
	        ManagerRepository.Get<AdManager>().RequestFreeBoostVideoForLevel();
		}

        // Levels that are not normal pass the farthest unlocked level index to the buttons.
        int levelIndex = data.levelType == LevelType.Normal ? data.levelIndex : MainProgressionManager.Instance.GetFarthestUnlockedLevelIndex();
		// Each button gets its type, the level index, the tutorial state and whether the level
		// disables it; boostButtons must have at least three entries.
		boostButtons[0].GetInstance<StartBoosterButton>().Initialize(StartBoosterType.PowerPieces, levelIndex, true, numberOfTutorialStep > 0, level != null && level.disabledBoosters.Contains(StartBoosterType.PowerPieces));
		boostButtons[1].GetInstance<StartBoosterButton>().Initialize(StartBoosterType.PiecePainter, levelIndex, true, numberOfTutorialStep > 0, level != null && level.disabledBoosters.Contains(StartBoosterType.PiecePainter));
		boostButtons[2].GetInstance<StartBoosterButton>().Initialize(StartBoosterType.ColorDestroyer, levelIndex, true, numberOfTutorialStep > 0, level != null && level.disabledBoosters.Contains(StartBoosterType.ColorDestroyer));

		bool unlocked = false;
		for (int i = 0; i < 3; i++)
			if (boostButtons[i].GetInstance<StartBoosterButton>().Unlocked)
			{
				unlocked = true;
				break;
			}

        // The hard label below replaces this text when both apply.
        if (!unlocked)
            selectBoostersLabel.text = L.Get("No boosters available");

		if (Synetro.ConfigurationManager.Get<DifficultyConfig>().ShowLevelDifficulty && levelProxy.LevelDifficulty == LevelDifficulty.Hard )
		{
			selectBoostersLabel.text = L.Get("Hard Level");
		}
	}

	protected override void ViewDidAppear()
	{

	}

    protected void BoostButtonClicked(UIEvent e)
    {
        StartBoosterButton button = e.sender.GetComponent<StartBoosterButton>();

        // Taps on locked buttons and empty slots are ignored.
        if (!button.Unlocked||button.BoosterId == StartBoosterType.None)
            return;

        int numOwned = ManagerRepository.Get<BoostManager>().GetNumberOfBoosters(button.BoosterId);

        // With none owned, the tap opens the purchase flow instead of selecting.
        if(numOwned <= 0)
        {
            FiberCtrl.Pool.Run(BuyBooster(button));
        }
        else
        {
            button.Selected = !button.Selected;
        }
    }

    protected IEnumerator BuyBooster(StartBoosterButton boostButton)
	{
		CoinShopDataForAnalytics analyticsData = new CoinShopDataForAnalytics()
		{
			location = CoinShopLaunchLocation.PreGame,
			levelId = data.levelIndex,
			isGateLevel = data.levelType == LevelType.Gate
		};

	    ShopItem item = ManagerRepository.Get<ShopManager>().GetShopItemFromBoosterType(boostButton.BoosterId);
        UIViewManager.UIViewStateGeneric<PurchaseProgressView> vs = UIViewManager.Instance.ShowView<PurchaseProgressView>(item, analyticsData);

		yield return vs.WaitForClose();

		// Only closing result 1 counts as a purchase and selects the booster.
		if ( (int)vs.ClosingResult == 1)
		{
			boostButton.Selected = true;
		}
	}

	protected void StartClicked( UIEvent e)
	{
		Database.Sounds.buttonTap.Play();
		Database.Sounds.startLevelButton.Play();

		List<StartBoosterType> startBoosters = new List<StartBoosterType>();
		foreach( UIInstantiator startBoosterInstantiator in boostButtons )
		{
			// Each selected booster has its attention mark cleared and is appended to
			// data.boosters.
			if( startBoosterInstantiator.GetInstance<StartBoosterButton>().Selected )
			{
				StartBoosterType id = startBoosterInstantiator.GetInstance<StartBoosterButton>().BoosterId;
				startBoosters.Add( id );
				ManagerRepository.Get<BoostManager>().MarkBoosterToGetAttention(id, false);
			}
		}

		if( startBoosters.Count > 0 )
		{
			data.boosters.AddRange( startBoosters );
		}

		Close( 1 );
	}

	protected void DismissClicked( UIEvent e )
	{
		Close( 0 );
	}
}
