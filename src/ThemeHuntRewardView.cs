/*
 * Shows a reward popup whose claim button plays a Spine box-opening sequence, then spawns one icon
 * per unit of each reward count and flies it to the currency overlay before the view closes
 * itself. ViewLoad must run first: it reads the reward dictionary and finds the skeleton.
 * ViewWillAppear then obtains the overlay whose icon ShowRewards targets. Clicking claim starts a
 * fiber that waits 0.8 seconds and then runs ShowRewards. ViewDidDisappear releases the overlay
 * and terminates that fiber if it was started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VelviNia.Foundation;

public class ThemeHuntRewardView : UIView
{
	[SerializeField] private UIInstantiator rewardInstantiator;
	[SerializeField] private GameObject claimButtonEnabled;
	[SerializeField] private GameObject claimButtonDisabled;

	[Header("Booster Animation")]
	[SerializeField] private Transform spawnPivot;
	[SerializeField] private Transform objPivot;
	[SerializeField] private AnimationCurve yCurve;

	[Header("Spine Animations")]
	[SerializeField] private string idleAnimation;
	[SerializeField] private string openingAnimation;
	[SerializeField] private string openedCycleAnimation;

	CurrencyOverlay currencyOverlay;
	Dictionary<string, int> rewardsToDisplay;
	SkeletonAnimation spine;
	Fibers.Fiber fiber = null;

	/// <summary>
	/// Expects parameters[0] to be a Dictionary&lt;string, int&gt; of reward key to count, and the
	/// cast throws if it is another type.
	/// </summary>
	protected override void ViewLoad(object[] parameters)
	{
		base.ViewLoad(parameters);

		Transform instance = rewardInstantiator.GetInstance<Transform>();
		spine = instance.GetComponentInChildren<SkeletonAnimation>();

		rewardsToDisplay = (Dictionary<string, int>)parameters[0];
	}

	protected override void ViewWillAppear ()
	{
		base.ViewWillAppear();

		// Resets the button pair each time the view appears, so a reopened view can be claimed
		// again.
		claimButtonEnabled.SetActive(true);
		claimButtonDisabled.SetActive(false);

		currencyOverlay = this.ObtainOverlay<CurrencyOverlay>();

		spine.PlayAnimation(0, idleAnimation, false);
	}

	protected override void ViewDidDisappear ()
	{
		base.ViewDidDisappear();

		this.ReleaseOverlay<CurrencyOverlay>();

		// The fiber stays null unless the claim button was clicked.
		if(fiber != null) {
			fiber.Terminate();
		}
	}

	private void OnClaimClicked(UIEvent pEvent)
	{
		claimButtonEnabled.SetActive(false);
		claimButtonDisabled.SetActive(true);

		spine.PlayAnimation(0, openingAnimation, false);
		// Queues the looping opened cycle to follow the one-shot opening on track 0.
		spine.state.AddAnimation(0, openedCycleAnimation, true, 0);

		fiber = new Fibers.Fiber();
		fiber.Start(FiberHelper.RunSerial(
			// wait the eye animation
			FiberHelper.Wait(0.8f),
			// show the rewards animation
			ShowRewards()
		));
	}

	IEnumerator ShowRewards()
	{
		List<IEnumerator> defferedList = new List<IEnumerator>();
		Transform targetPos = currencyOverlay.icon.transform;

		// Items play one after another, each taking about 0.5 + 0.25 + 0.5 + 1.0 = 2.25 seconds,
		// so a count of 3 takes about 6.75 seconds.
		foreach(KeyValuePair<string, int> entry in rewardsToDisplay) {
			// get reward object
			string rewardName = ManagerRepository.Get<CelebrationManager>().GetNameFromReward(entry.Key);
			GameObject rewardPrefab = GetIconicPrefab(rewardName);
			if(rewardPrefab == null) {
				continue;
			}

			for(int i = 0; i < entry.Value; ++i) {
				// instantiate reward object
				GameObject rewardObj = Instantiate(rewardPrefab);
				rewardObj.transform.SetParent(spawnPivot, false);
				// Spawns at the pivot, pushed to z -100 at zero scale, so it stays invisible until
				// the pop.
				rewardObj.transform.localPosition = new Vector3(0f, 0f, -100);
				rewardObj.transform.localScale = Vector3.zero;

				rewardObj.SetLayerRecursively(gameObject.layer);

				// wait opening box animation
				yield return FiberHelper.Wait(0.5f);
				
				// coin opening animation
				defferedList.Add(FiberAnimation.ScaleTransform(rewardObj.transform, rewardObj.transform.localScale, 
					Vector3.one, null, 0.25f));
				defferedList.Add(FiberAnimation.MoveLocalTransform(rewardObj.transform, rewardObj.transform.localPosition, 
					objPivot.localPosition, null, 0.25f));
				yield return FiberHelper.RunParallel(defferedList.ToArray());

				// wait coin animation
				yield return FiberHelper.Wait(0.5f);

				// coin flying animation
				defferedList.Clear();
				// Each frame lerps unclamped from the current position toward a point 5 units in
				// front of the icon and adds yCurve(t) on y, so the path arcs and eases in.
				defferedList.Add(FiberAnimation.Animate(1.0f, null, (float t) => {
						rewardObj.transform.position = FiberAnimation.LerpNoClamp(rewardObj.transform.position, 
							targetPos.position + (Vector3.forward * -5), t) + (Vector3.up * yCurve.Evaluate(t));

					}));
				defferedList.Add(FiberAnimation.ScaleTransform(rewardObj.transform, rewardObj.transform.localScale, 
					Vector3.one * 0.4f, null, 0.5f));
				yield return FiberHelper.RunParallel(defferedList.ToArray());

				// update the currency count
				defferedList.Clear();
				// Runs once per flown item.
				currencyOverlay.AnimateCoins(false);
				Destroy(rewardObj);
			}
		}

		// close the view
		Close(0);
	}

	// set the currency type and feed the currency atlas with the reward image
	string PrepareCurrencyOverlay(GameObject pRewardObj)
	{
		// Returns "none" when the overlay or a child UISprite is missing.
		string spriteName = "none";

		if(currencyOverlay != null) {
			UISprite rewardSprite = pRewardObj.GetComponentInChildren<UISprite>();
			if(rewardSprite != null) {
				spriteName = rewardSprite.SpriteName;
			}

			currencyOverlay.PrepareDisplayInfo(spriteName);
		}

		return spriteName;
	}

	GameObject GetIconicPrefab(string pName)
	{
		// Resources.Load returns null for an unknown name, which ShowRewards skips.
		return Resources.Load<GameObject>("CelebrationPrefabs/" + pName);
	}
}
