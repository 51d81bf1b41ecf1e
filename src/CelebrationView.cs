/*
 * Shows a reward celebration popup. ViewLoad reads the reward dictionary, the reward type and any
 * extra values. ViewWillAppear builds the reward objects under objPivot and queues coroutines for
 * that type. Nothing in the queue runs until OK is pressed; then OkClickedCr plays the steps one
 * after another and closes the view. The steps usually slide the panel away and fly each reward
 * icon to targetPos, counting down rewards and updating the currency overlay. The queued coroutine
 * bodies read targetPos, rewardItems and willGiveCoins only when they run, so ViewWillAppear must
 * set all three before OK is pressed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Foundation = VelviNia.Foundation;

public class CelebrationView : UIView
{
	[SerializeField] Transform panel;
	[SerializeField] UILabel title;
	[SerializeField] UILabel description;
	[SerializeField] UIInstantiator okButton;
	[SerializeField] ParticleSystem particles;
	[SerializeField] ParticleSystem starParticles;
	[SerializeField] ParticleSystem starStream;
	[SerializeField] Transform objPivot;
	[SerializeField] Transform characterPivot;
	[SerializeField] CoinAnimation coinAnimationPrefab;
	/// <summary>
	/// The serialized value is only a default: when a currency overlay is obtained,
	/// SetCurrencyOverlay replaces it with the overlay's icon transform.
	/// </summary>
	[SerializeField] Transform rewardTargetPos;
	[SerializeField] AnimationCurve yCurve;
	[SerializeField] List<GameObject> unlockBoostersElements = new List<GameObject>();
	/// <summary>
	/// Where reward icons and coins fly to. It is copied from rewardTargetPos after
	/// SetCurrencyOverlay, and stays unset for the gate, VIP and daily quest types, which queue no
	/// flights.
	/// </summary>
	Transform targetPos;
	CurrencyOverlay currencyOverlay;
	/// <summary>
	/// The steps queued by ViewWillAppear and run one after another by OkClickedCr.
	/// </summary>
	List<System.Collections.IEnumerator> rewardSequence = new List<System.Collections.IEnumerator>();
	RewardType rewardType;
	/// <summary>
	/// Counts still to be shown. AnimateReward subtracts from these as each icon lands, and the
	/// overlay display is derived from them.
	/// </summary>
	Dictionary<string, int> rewards = new Dictionary<string, int>();
	List<CelebrationItem> rewardItems = new List<CelebrationItem>();
	/// <summary>
	/// Holds parameters after the second, in order. Their meaning depends on the reward type, such
	/// as a description argument, a tournament value or item init data.
	/// </summary>
	List<object> otherParameters = new List<object>();
	/// <summary>
	/// When true, AnimateReward leaves objPivot alone so that AnimateCoins can shrink it after the
	/// coins have flown.
	/// </summary>
	bool willGiveCoins;
	/// <summary>
	/// Rises by 0.2 for each icon that lands and is then passed to the overlay's coin animation.
	/// </summary>
	float soundPitch = 1f;

	protected override void ViewLoad(object[] parameters)
	{
		// Expects parameters[0] to be the reward dictionary and parameters[1] the RewardType; the
		// casts throw if they are not.
		rewards = (Dictionary<string, int>)parameters[0];
		rewardType = (RewardType)parameters[1];
		if (parameters.Length > 2)
		{
			for (int i = 2; i < parameters.Length; i++)
			{
				otherParameters.Add(parameters[i]);
			}
		}
		title.text = Foundation.ManagerRepository.Get<CelebrationManager>().GetTitleFromRewardType(rewardType);
		description.text = Foundation.ManagerRepository.Get<CelebrationManager>().GetDescriptionFromRewardType(rewardType, string.Empty);

		// The booster unlock elements are shown only for a booster unlock and hidden for every
		// other type.
		for (int i = 0; i < unlockBoostersElements.Count; i++)
		{
			unlockBoostersElements[i].SetActive(rewardType == RewardType.BoosterUnlock);
		}
	}

	void SetCurrencyOverlay()
	{
		if (Foundation.ManagerRepository.Get<CurrencySystemManager>().UseCurrencySystem)
		{
			// Reward flights then aim at the overlay's currency icon, so the counter they update
			// is where they land.
			currencyOverlay = ObtainOverlay<CurrencyOverlay>();
			if (currencyOverlay != null)
			{
				rewardTargetPos = currencyOverlay.icon.transform;
			}
		}
	}

	protected override void ViewWillAppear()
	{
		// Each case only builds objects and queues steps. Types with no matching case queue
		// nothing, so pressing OK just waits and closes.
		switch (rewardType)
		{
			case RewardType.Pack:
			case RewardType.NotificationItemsGiven:
			case RewardType.ChallengeChestOpened:
				SetCurrencyOverlay();
				PrepareItems();
				rewardSequence.Add(SlidePanelOutOfView());
				rewardSequence.AddRange(GetRewardsAsIEnumerators());
				targetPos = rewardTargetPos;

				if (rewards.ContainsKey("Coins") || rewards.ContainsKey("Coin"))
				{
					// The coin stack stays under objPivot instead of sliding with the panel, so
					// the final objPivot shrink in AnimateCoins removes it.
					PrepareBackgroundItem("CoinStack", true, false);
					willGiveCoins = true;
					rewardSequence.Add(AnimateCoins(5));
				}
				break;
			case RewardType.LikeUsBooster:
				SetCurrencyOverlay();
				PrepareItems();
				rewardSequence.Add(SlidePanelOutOfView());
				rewardSequence.AddRange(GetRewardsAsIEnumerators());
				targetPos = rewardTargetPos;
				break;
			case RewardType.BoosterUnlock:
				Database.Sounds.UnlockFeature.Play();
				SetCurrencyOverlay();
				// Only booster unlocks move the last reward's character into characterPivot.
				PrepareItems(true, true);
				rewardSequence.Add(SlidePanelOutOfView());
				rewardSequence.AddRange(GetRewardsAsIEnumerators());
				targetPos = rewardTargetPos;

				if (otherParameters.Count > 0)
				{
					description.text = Foundation.ManagerRepository.Get<CelebrationManager>().GetDescriptionFromRewardType(rewardType, (string)otherParameters[0]);
				}
				break;
			case RewardType.UNUSED_Song:
				SetCurrencyOverlay();
				PrepareItems();
				rewardSequence.Add(SlidePanelOutOfView());
				rewardSequence.AddRange(GetRewardsAsIEnumerators());
				targetPos = rewardTargetPos;

				if (otherParameters.Count > 0)
				{
					description.text = string.Format(L.Get("{0} As performed By: {1}"), ((string)otherParameters[2] + "\n"), (string)otherParameters[1]);
				}
				break;
			case RewardType.PresentOpened:
				SetCurrencyOverlay();
				// The first reward starts hidden; the queued steps hide the present, play
				// particles, then reveal that reward before the panel slides.
				PrepareItems(false);
				rewardSequence.Add(SetObjectActiveStatus(PrepareBackgroundItem("Present"), false, 0f, 0f));
				rewardSequence.Add(PlayParticles());
				rewardSequence.Add(SetObjectActiveStatus(rewardItems[0].icon, true, 0f, 0.25f));
				rewardSequence.Add(SlidePanelOutOfView());
				rewardSequence.AddRange(GetRewardsAsIEnumerators());
				targetPos = rewardTargetPos;
				break;
			case RewardType.GateUnlock:
				rewardSequence.Add(SetObjectActiveStatus(PrepareBackgroundItem("GateLocked"), false, 0f, 0f));
				rewardSequence.Add(PlayParticles());
				// The unlocked gate is created hidden and shown one second after the locked gate
				// disappears and the particles start.
				rewardSequence.Add(SetObjectActiveStatus(PrepareBackgroundItem("GateUnlocked", false), true, 0f, 1f));
				break;
			case RewardType.VipProgramUnlocked:
				Database.Sounds.UnlockFeature.Play();
				PrepareBackgroundItem("VipProgramUnlocked");
				break;
			case RewardType.DailyQuestsUnlocked:
				Database.Sounds.UnlockFeature.Play();
				PrepareBackgroundItem("DailyQuestsUnlocked");
				break;
			case RewardType.TournamentUnlocked:
				{
					Database.Sounds.UnlockFeature.Play();
					SetCurrencyOverlay();
					targetPos = rewardTargetPos;
					PrepareItems();
					// objPivot is hidden until the trophy is removed, then the whole pivot of
					// rewards appears at once.
					objPivot.gameObject.SetActive(false);
					rewardSequence.Add(SetObjectActiveStatus(PrepareBackgroundItem("Trophy"), false, 0f, 0f));
					rewardSequence.Add(PlayParticles());
					rewardSequence.Add(SetObjectActiveStatus(objPivot.gameObject, true, 0f, 0.25f));
					rewardSequence.Add(SlidePanelOutOfView());
					rewardSequence.AddRange(GetRewardsAsIEnumerators());
					break;
				}
			case RewardType.TournamentEnded:
				{
					SetCurrencyOverlay();
					if(otherParameters.Count > 0)
					{
						// The manager's description is used as a format string: {0} gets
						// otherParameters[0] as an int and {1} the current tournament rank text.
						description.text = string.Format(Foundation.ManagerRepository.Get<CelebrationManager>().GetDescriptionFromRewardType(global::RewardType.TournamentEnded, string.Empty), (int)otherParameters[0], Foundation.ManagerRepository.Get<TournamentManager>().GetRankAsString(Foundation.ManagerRepository.Get<TournamentManager>().GetCurrentRank()));
					}
					targetPos = rewardTargetPos;
					PrepareItems();
					objPivot.gameObject.SetActive(false);
					rewardSequence.Add(SetObjectActiveStatus(PrepareBackgroundItem("Trophy"), false, 0f, 0f));
					rewardSequence.Add(PlayParticles());
					rewardSequence.Add(SetObjectActiveStatus(objPivot.gameObject, true, 0f, 0.25f));
					rewardSequence.Add(SlidePanelOutOfView());
					rewardSequence.AddRange(GetRewardsAsIEnumerators());
					break;
				}
			case RewardType.FirstTimeFacebookLogin:
				SetCurrencyOverlay();
				PrepareItems();
				rewardSequence.Add(SlidePanelOutOfView());
				rewardSequence.AddRange(GetRewardsAsIEnumerators());
				targetPos = rewardTargetPos;

				if (rewards.ContainsKey("Coins"))
				{
					PrepareBackgroundItem("CoinStack", true, false);
					willGiveCoins = true;
					rewardSequence.Add(AnimateCoins(5));
				}
				break;

			case RewardType.UserSupportAttachments:
				SetCurrencyOverlay();
				PrepareItems();
				rewardSequence.Add(SlidePanelOutOfView());
				rewardSequence.AddRange(GetRewardsAsIEnumerators());
				targetPos = rewardTargetPos;

				if (rewards.ContainsKey("Coins") || rewards.ContainsKey("Coin"))
				{
					PrepareBackgroundItem("CoinStack", true, false);
					willGiveCoins = true;
					rewardSequence.Add(AnimateCoins(5));
				}
				break;
		}
	}

	protected override void ViewDidDisappear()
	{
		// The overlay is released only if SetCurrencyOverlay obtained one.
		if (currencyOverlay != null)
		{
			ReleaseOverlay<CurrencyOverlay>();
		}
	}

	/// <summary>
	/// Returns null when no prefab exists under that name.
	/// </summary>
	GameObject PrepareBackgroundItem(string name, bool show = true, bool slideWithPanel = true)
	{
		GameObject templatePrefab = GetIconicPrefab(name);
		GameObject item = null;
		if (templatePrefab != null)
		{
			item = GameObject.Instantiate(templatePrefab);
			// The item is positioned relative to objPivot first. Changing the parent afterwards
			// keeps its world position while freeing it from objPivot's later moves and shrinking.
			item.transform.parent = objPivot;
			item.SetLayerRecursively(gameObject.layer);
			item.transform.localPosition = Vector3.forward * -1f;

			if (slideWithPanel)
			{
				item.transform.parent = objPivot.parent;
			}

			item.SetActive(show);

			CelebrationItem celItemComponent = item.GetComponent<CelebrationItem>();
			// When extra parameters exist, otherParameters[0] must be an int amount and
			// otherParameters[1] an object array for the item's Init.
			if (celItemComponent && otherParameters.Count > 0)
			{
				celItemComponent.Amount = (int)otherParameters[0];
				celItemComponent.Init(otherParameters[1] as object[]);
			}
		}

		return item;
	}

	void PrepareItems(bool makeFirstItemVisible = true, bool showCharacter = false)
	{
		// Items are laid out from z -3, each next one 0.1 further along z.
		float currentZ = -3f;
		int currentIndex = 0;
		int totalAmountOfRewards = 0;
		// Above the limit only rewards other than "Coins" that have a prefab get an object.
		int totalRewardTypes = rewards.Count(r => r.Key != "Coins" && GetIconicPrefab(Foundation.ManagerRepository.Get<CelebrationManager>().GetNameFromReward(r.Key)) != null);
		int itemsToAmountSplitMinLimit = 7;
		bool isAboveLimit = false;

		foreach (var rewardPair in rewards)
		{
			string rewardName = Foundation.ManagerRepository.Get<CelebrationManager>().GetNameFromReward(rewardPair.Key);
			if (!string.IsNullOrEmpty(rewardName) || rewardPair.Key != "Coins")
			{
				totalAmountOfRewards += rewardPair.Value;
			}
		}

		// A total above 7 gives one object per reward kind carrying its whole amount. Otherwise
		// each unit gets its own object of amount 1: {"A":3,"B":2} gives five objects, while
		// {"A":6,"B":4} gives two objects with amounts 6 and 4.
		isAboveLimit = totalAmountOfRewards > itemsToAmountSplitMinLimit;

		if (isAboveLimit)
		{
			foreach (var rewardPair in rewards)
			{
				if (rewardPair.Key == "Coins")
				{
					continue;
				}

				string name = Foundation.ManagerRepository.Get<CelebrationManager>().GetNameFromReward(rewardPair.Key);
				GameObject prefab = GetIconicPrefab(name);
				if (prefab != null)
				{
					CreateRewardObject(prefab, totalRewardTypes, showCharacter, currentZ, currentIndex, rewardPair.Value, rewardPair.Key);
					currentZ += 0.1f;
					currentIndex++;
				}
			}
		}
		else
		{
			foreach (var rewardPair in rewards)
			{
				string name = Foundation.ManagerRepository.Get<CelebrationManager>().GetNameFromReward(rewardPair.Key);
				GameObject prefab = GetIconicPrefab(name);
				if (prefab != null)
				{
					for (int i = 0; i < rewardPair.Value; i++)
					{
						// Spacing is computed over totalAmountOfRewards, the count of all single
						// units.
						CreateRewardObject(prefab, totalAmountOfRewards, showCharacter, currentZ, currentIndex, 1, rewardPair.Key);
						currentZ += 0.1f;
						currentIndex++;
					}
				}
			}
		}

		if (rewardItems.Count > 0)
		{
			// Only the first item's icon is toggled; the rest keep the prefab's own state.
			rewardItems[0].icon.SetActive(makeFirstItemVisible);
		}
	}

	void CreateRewardObject(GameObject prefab, int totalItems, bool showCharacter, float topZ, int rewardIndex, int itemAmount, string rewardName)
	{
		// Items sit on a diagonal centred on objPivot. With 3 items the half span is 15, giving
		// (15,-15), (0,0) and (-15,15) for indexes 0 to 2. A single item sits at the origin.
		float separation = 15f;
		float xOffsetBy2 = (separation * (totalItems - 1) * 0.5f);
		if (rewardIndex == 0 && totalItems == 1)
		{
			separation = 0;
			xOffsetBy2 = 0;
		}
		GameObject prefabObject = GameObject.Instantiate(prefab);
		prefabObject.transform.parent = objPivot;
		prefabObject.SetLayerRecursively(this.gameObject.layer);
		prefabObject.transform.localPosition = new Vector3(xOffsetBy2 - (separation * rewardIndex), -xOffsetBy2 + (separation * rewardIndex), topZ);

		CelebrationItem celebrationItem = prefabObject.GetComponent<CelebrationItem>();
		celebrationItem.Init(itemAmount, rewardName);

		// Only the item with the last index shows the character, and its animation pivot keeps a
		// zero local position under characterPivot.
		bool shouldShowCharacter = showCharacter && rewardIndex == totalItems - 1;

		if (shouldShowCharacter)
		{
			celebrationItem.SetCharacterActive();
			celebrationItem.AnimationPivot.SetParent(characterPivot, false);
			celebrationItem.AnimationPivot.localPosition = Vector3.zero;
		}

		// Creation order here is the order in which the rewards later animate.
		rewardItems.Add(celebrationItem);
	}

	GameObject GetIconicPrefab(string name)
	{
		// Resources.Load gives null when the path does not exist, which is how callers detect a
		// missing prefab.
		return Resources.Load<GameObject>("CelebrationPrefabs/" + name );
	}

	void OkClicked(UIEvent e)
	{
		starParticles.Stop();

		okButton.GetInstance<UIButton>().gameObject.SetActive(false);
		if (rewards.Count > 0)
		{
			// Moving objPivot out of the panel keeps the reward objects on screen while
			// SlidePanelOutOfView moves the panel down.
			objPivot.parent = panel.parent;
		}

		FiberCtrl.Pool.Run(OkClickedCr());
	}

	System.Collections.IEnumerator OkClickedCr()
	{
		starStream.Stop();
		// Steps run strictly in queue order, each finishing before the next begins.
		yield return FiberHelper.RunSerial(rewardSequence.ToArray());
		yield return FiberHelper.Wait(0.25f);
		if (currencyOverlay != null)
		{
			currencyOverlay.PrepareDisplayInfo(string.Empty);
		}
		Close(1);
	}

	System.Collections.IEnumerator SlidePanelOutOfView()
	{
		// Drops the panel 1000 units down over half a second, then deactivates it.
		yield return FiberAnimation.MoveLocalTransform(panel, panel.localPosition, panel.localPosition + Vector3.up * -1000f, Database.Curves.viewSlideOut, .5f);
		panel.gameObject.SetActive(false);
	}

	List<System.Collections.IEnumerator> GetRewardsAsIEnumerators()
	{
		List<System.Collections.IEnumerator> enumerators = new List<System.Collections.IEnumerator>();
		float waitTime = 0.25f;
		float multiplier = 1f;
		// Keyed by GameObject name, so items from the same prefab share one entry. Each new name
		// takes the running multiplier, which falls by 0.8 per item, and each repeat scales the
		// shared entry by 0.75. For items A, A, B: A ends at 0.75, and B gets 0.64. Wait times are
		// 0.25 times that value.
		Dictionary<string, float> travelMultipliers = new Dictionary<string, float>();

		foreach (CelebrationItem item in rewardItems)
		{
			if (!travelMultipliers.ContainsKey(item.name))
			{
				travelMultipliers.Add(item.name, multiplier);
			}
			else
			{
				travelMultipliers[item.name] *= 0.75f;
			}
			multiplier *= 0.8f;
		}

		foreach (CelebrationItem item in rewardItems)
		{
			enumerators.Add(AnimateReward( item, waitTime, travelMultipliers[item.name]));
		}
		return enumerators;
	}

	System.Collections.IEnumerator SetObjectActiveStatus(GameObject item, bool status, float waitTimePre, float waitTimePost)
	{
		yield return FiberHelper.Wait(waitTimePre);
		item.SetActive(status);
		yield return FiberHelper.Wait(waitTimePost);
	}

	System.Collections.IEnumerator PlayParticles()
	{
		// Returns at once without waiting, so the next queued step starts while the particles
		// play.
		if (particles)
		{
			particles.Play();
		}
		yield break;
	}

	System.Collections.IEnumerator AnimateReward(CelebrationItem item, float waitTime, float multiplier)
	{
		item.icon.SetActive(true);
		yield return FiberHelper.Wait(waitTime * multiplier);
		List<System.Collections.IEnumerator> defferedList = new List<System.Collections.IEnumerator>();
		// Detached from objPivot with its world position kept, so a later shrink of objPivot does
		// not affect this item.
		item.transform.parent = null;

		string spriteName = "none";
		int itemAmountObtained = 0;
		if (currencyOverlay != null)
		{
			
			UISprite sprite = item.GetComponentInChildren<UISprite>();
			if (sprite != null)
			{
				spriteName = sprite.SpriteName;
			}
			itemAmountObtained = currencyOverlay.GetItemAmount(spriteName);
			// The overlay first shows the held amount minus what is still to be delivered, so the
			// count rises as icons land.
			currencyOverlay.PrepareDisplayInfo(spriteName, itemAmountObtained - rewards[item.RewardName]);
		}

		// At most five flights per item. Amount 12 gives steps of ceil(12/5)=3, so the flights
		// carry 3, 3, 3, 3 and then 0. Amount 3 gives three flights of 1.
		int maxSteps = 5;
		int steps = item.Amount;
		int amountStep = 1;
		if (steps > maxSteps)
		{
			steps = maxSteps;
			amountStep = Mathf.CeilToInt((float)item.Amount / steps);
		}
		
		for (int i = steps - 1; i >= 0; i--)
		{
			GameObject iconToAnimate  = null;
			// Every flight but the last flies a copy of the icon; the original icon flies last and
			// is destroyed there.
			if (i > 0)
			{
				iconToAnimate  = GameObject.Instantiate(item.icon);
				iconToAnimate.transform.position = item.icon.transform.position;
				multiplier = 0.4f;
			}
			else
			{
				iconToAnimate = item.icon;
			}

			defferedList.Add(FiberAnimation.MoveTransform(iconToAnimate.transform, iconToAnimate.transform.position + Vector3.forward * -5f, targetPos.position + Vector3.forward * -5f, Database.Curves.RewardTravel, 0.3f));
			defferedList.Add(FiberAnimation.ScaleTransform(iconToAnimate.transform, iconToAnimate.transform.localScale, Vector3.one * 0.55f, Database.Curves.RewardTravel, 0.3f));

			// Only the last reward, and only when no coins follow, shrinks objPivot alongside its
			// flights.
			if (rewardItems.IndexOf(item) == rewardItems.Count - 1 && !willGiveCoins)
			{
				defferedList.Add(FiberAnimation.ScaleTransform(objPivot, objPivot.localScale, Vector3.zero, null, 0.2f));
			}

			// The last flights carry what is left, so no more than the amount is taken.
			amountStep = Mathf.Min(amountStep, item.Amount);
			item.Amount -= amountStep;
			rewards[item.RewardName] -= amountStep;

			yield return FiberHelper.RunParallel(defferedList.ToArray());
			Database.Sounds.boosterReceived.Play();
			soundPitch += 0.2f;
			defferedList.Clear();
			Destroy(iconToAnimate);

			if (currencyOverlay != null)
			{
				currencyOverlay.PrepareDisplayInfo(spriteName, itemAmountObtained - rewards[item.RewardName]);
			}
		}
		// With an amount of zero no flights run and the item is simply destroyed.
		Destroy(item.gameObject);
	}

	System.Collections.IEnumerator AnimateCoins(int numCoins)
	{
		Vector3 sourcePos = objPivot.position;
		Vector3 destPos = targetPos.position;

		// Both ends are moved 3 units along negative z, which keeps the coins on the same z offset
		// from start to end.
		sourcePos.z -= 3f;
		destPos.z -= 3f;

		Vector3 scaleSource = new Vector3(0.5f, 0.5f, 1f);
		Vector3 scaleDest  = new Vector3(1f, 1f, 1f);

		if (currencyOverlay != null)
		{
			currencyOverlay.PrepareDisplayInfo(string.Empty);
		}

		// Coins are launched 0.1 seconds apart and are not waited on. After the last one and one
		// more wait, the overlay plays its coin animation with the pitch built up by earlier
		// landings.
		for (int i = 0; i < numCoins; i++)
		{
			CoinAnimation coin = GameObject.Instantiate(coinAnimationPrefab);
			coin.transform.parent = null;
			coin.gameObject.SetLayerRecursively(this.gameObject.layer);
			coin.StartAnimation(sourcePos, destPos, scaleSource, scaleDest);
			yield return FiberHelper.Wait(0.1f);
		}
		yield return FiberHelper.Wait(0.1f);
		if (currencyOverlay != null)
		{
			currencyOverlay.AnimateCoins(true, soundPitch);
		}
		yield return FiberAnimation.ScaleTransform(objPivot, objPivot.localScale, Vector3.zero, null, 0.2f);
	}
}
