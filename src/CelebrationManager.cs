/*
 * Collects rewards into one name-to-amount dictionary and opens CelebrationView with it, running
 * the show on the manager's own fiber so callers can wait for it. Callers add rewards first, then
 * call ShowCelebrationView. Showing marks the list for reset, and the next add clears it, so each
 * celebration starts from an empty list while the dictionary passed to the view keeps its contents
 * until new rewards arrive. The helpers map a reward name or RewardType to the localized title and
 * description text, returning an empty string for anything not listed.
 */
using Fibers;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This manager is a gateway to the Celebration view. All events that will show the celebration view should do it through this.
/// </summary>
public class CelebrationManager
{
    #region PRIVATES
    //The reward collection is used to cache rewards that are celebrated for one event.
    private Dictionary<string, int> rewardCollection = new Dictionary<string, int>();

    /// <summary>
    /// Set when a celebration is shown. The next AddRewardForCelebration clears the old rewards
    /// before adding, rather than clearing at show time, so the same dictionary instance handed to
    /// the view keeps its contents until new rewards are added.
    /// </summary>
    private bool shouldResetList = false;
        
    /// <summary>
    /// Runs ShowCelebrationViewCr when it is started through ShowCelebrationView, and it is the
    /// only fiber that WaitForCelebrationToComplete polls.
    /// </summary>
    private Fiber fiber = new Fiber();
    #endregion
    
    #region ADD REWARDS TO CELEBRATION LIST METHODS
    public void AddMultipleRewardsForCelebration(List<ItemAmount> rewards)
    {
        // Each entry goes through the string overload, so the reset and merge rules apply to every
        // entry, and two entries with the same ItemId are summed.
        for (int i = 0; i < rewards.Count; i++)
        {
            AddRewardForCelebration(rewards[i].ItemId, rewards[i].Amount);
        }
    }
    
    /// <summary>
    /// Call this to add rewards that will be given over to the Celebration View that will handle the giving of those rewards.
    /// </summary>
    /// <param name="reward">Reward. Make sure these are from the GameItemNames list in the "GameItems\GameItemVariables".</param>
    public void AddRewardForCelebration(ItemAmount reward)
    {
        AddRewardForCelebration(reward.ItemId, reward.Amount);
    }

    /// <summary>
    /// Call this to add rewards that will be given over to the Celebration View that will handle the giving of those rewards. Second parameter is the amount of the rewards.
    /// </summary>
    /// <param name="name">Reward. Make sure these are from the GameItemNames list in the "GameItems\GameItemVariables".</param>
    /// <param name="amount">How many of those rewards should be given.</param>
    public void AddRewardForCelebration(string name, int amount)
    {
        // A reset left pending by the last shown celebration clears the list before the first new
        // reward, so earlier rewards are not carried into the next celebration.
        if (shouldResetList)
        {
            ClearRewardList();
        }

        // New names are stored only with a positive amount, so adding ("TicketGold", 0) stores
        // nothing. Existing names are summed with no sign check: ("CoinStack", 50) then
        // ("CoinStack", 25) gives 75, and a negative amount lowers the total.
        if (!rewardCollection.ContainsKey(name))
        {
            if (amount > 0)
            {
                rewardCollection.Add(name, amount);
            }
        }
        else
        {
            rewardCollection[name] += amount;
        }
    }
    #endregion
    

    #region SHOW CELEBRATION VIEW
    /// <summary>
    /// This is the regular way to call the Celebration view.
    /// </summary>
    /// <param name="rewardType">Reward type.</param>
    /// <param name="optionalParameters">Optional parameters.</param>
    public void ShowCelebrationView(RewardType rewardType, bool forceViewChange, params object[] optionalParameters)
    {
        // Runs on the manager's fiber so that WaitForCelebrationToComplete can track it. Yielding
        // ShowCelebrationViewCr directly from elsewhere is not seen by that wait.
        fiber.Start(ShowCelebrationViewCr(rewardType, forceViewChange, optionalParameters));
    }

	/// <summary>
	/// Makes fiber waits until celebration fiber is completed.
	/// </summary>
	public IEnumerator WaitForCelebrationToComplete()
	{
		// Yields once per step until the manager's fiber reports it has terminated, which happens
		// after ShowCelebrationViewCr has waited for the view to close.
		while (!fiber.IsTerminated)
		{
			yield return null;
        }
    }

    public IEnumerator ShowCelebrationViewCr(RewardType rewardType, bool forceViewChange = false, params object[] optionalParameters)
    {
        // Registers an exit action before anything else, so coin-counter updates are unpaused once
        // the fiber leaves this routine.
        yield return new Fiber.OnExit(() => {
            CoinsAnimationHelper.PauseCoinsUpdate(false);
        });

        // View parameters are built in a fixed order: index 0 is the reward dictionary, index 1 is
        // the RewardType, and then each optional parameter follows in the order given.
        List<object> parameters = new List<object>();
        parameters.Add(rewardCollection);
        parameters.Add(rewardType);
        foreach (object item in optionalParameters)
        {
            parameters.Add(item);
        }
        // Marked before the view opens, so the next added reward starts a fresh list. The
        // dictionary itself is not cleared here.
        shouldResetList = true;

        yield return UIViewManager.Instance.ShowView<CelebrationView>(parameters.ToArray()).WaitForClose();
    }
    #endregion

    #region CELEBRATION HELPER METHODS
    /// <summary>
    /// Empties the dictionary and clears the pending-reset flag. AddRewardForCelebration also calls
    /// this on the first add after a show.
    /// </summary>
    public void ClearRewardList()
    {
        rewardCollection.Clear();
        shouldResetList = false;
    }

    public string GetNameFromReward(string itemName)
    {
        // Returns the input unchanged for the ten listed item names and an empty string for
        // anything else. For example, "CoinStack" gives "CoinStack" and "Lives" gives "".
        switch (itemName)
        {
            case "ExtraMoves":
                return "ExtraMoves";
            case "PiecePainter":
                return "PiecePainter";
            case "RadiusDestroyer":
                return "RadiusDestroyer";
            case "PowerPieces":
                return "PowerPieces";
            case "ColorDestroyer":
                return "ColorDestroyer";
            case "TicketBronze":
                return "TicketBronze";
            case "TicketSilver":
                return "TicketSilver";
            case "TicketGold":
                return "TicketGold";
            case "CoinStack":
                return "CoinStack";
            case "GateUnlocker":
                return "GateUnlocker";
            default:
                return string.Empty;
        }
    }

    public string GetTitleFromRewardType(RewardType rewardType)
    {
        // Each title is passed through L.Get, and RewardType values without a case return an empty
        // string. QuestReward has a title here but no description below.
        switch (rewardType)
        {
            case RewardType.BoosterUnlock:
                return L.Get("Booster Unlocked!");
            case RewardType.QuestReward:
                return L.Get("Reward Unlocked!");
            case RewardType.UNUSED_Song:
                return L.Get("Song Unlocked!");
            case RewardType.LikeUsBooster:
                return L.Get("Thank you!");
            case RewardType.GateUnlock:
                return L.Get("Gate Unlocked!");
            case RewardType.PresentOpened:
                return L.Get("Congratulations!");
            case RewardType.Pack:
                return L.Get("Offer Purchased!");
            case RewardType.DailyQuestsUnlocked:
                return L.Get("Daily Quests unlocked!");
            case RewardType.VipProgramUnlocked:
                return L.Get("Are you a VIG?");
            case RewardType.TournamentUnlocked:
                return L.Get("Tournaments Unlocked!");
            case RewardType.TournamentEnded:
                return L.Get("Garf-tastic!");
            case RewardType.FirstTimeFacebookLogin:
                return L.Get("Connection Complete!");
            case RewardType.NotificationItemsGiven:
                return L.Get("A little something from the Goodies!");
            case RewardType.ChallengeChestOpened:
                return L.Get("Congratulations!");
            case RewardType.UserSupportAttachments:
                return L.Get("Garf-tastic!");
            default:
                return string.Empty;
        }
    }

    public string GetDescriptionFromRewardType(RewardType rewardType, string boosterName = "")
    {
        switch (rewardType)
        {
            // Booster descriptions depend on boosterName, so an unlisted name or the default empty
            // name returns an empty description.
            case RewardType.BoosterUnlock:
                string description = string.Empty;
                switch (boosterName)
                {
                    case "ExtraMoves":
                        description = L.Get("Nermal's help will give you 5 extra moves.");
                        break;
                    case "PiecePainter":
                        description = L.Get("Let Patty Pastry Bag swap Snacks to remove a starting one!");
                        break;
                    case "RadiusDestroyer":
                        description = L.Get("Difficult tiles? Let Odie take care of business with a Sweet Bite!");
                        break;
                    case "PowerPieces":
                        description = L.Get("Start with 2 Rockets on the board.");
                        break;
                    case "ColorDestroyer":
                        description = L.Get("Use Arlene's Sweet Shake to remove all Snacks of the same colour.");
                        break;
                }
                return description;
            case RewardType.LikeUsBooster:
                return L.Get("Here is your free booster!");
            case RewardType.GateUnlock:
                return L.Get("Congratulations! You have unlocked the gate!");
            case RewardType.PresentOpened:
                return L.Get("You collected enough presents and earned a booster!");
            case RewardType.Pack:
                return L.Get("Enjoy!");
            case RewardType.DailyQuestsUnlocked:
                return L.Get("Complete daily quests to win delicious prizes!");
            case RewardType.VipProgramUnlocked:
                return L.Get("The VIG area is now accepting members!");
            case RewardType.TournamentUnlocked:
                return L.Get("Here's three Bronze tickets to get you started!");
            // Returned with its {0} and {1} placeholders still unfilled, so the caller must insert
            // both values.
            case RewardType.TournamentEnded:
                return L.Get("You made a fantastic finish as #{0} in the {1} Tournament!");
            case RewardType.FirstTimeFacebookLogin:
                return L.Get("Here are your free coins!");
            case RewardType.NotificationItemsGiven:
                return L.Get("Valvavan found a gift for you! it isn't food, so you can keep it.");
            case RewardType.ChallengeChestOpened:
                return L.Get("Here is your reward!");
            case RewardType.UserSupportAttachments:
                return L.Get("Enjoy!");
            default:
                return string.Empty;
        }
    }
    #endregion
}
