/*
 * Moves and scales a reward icon between two points, then destroys its own GameObject, while a
 * separate fiber can rotate it at the same time. Both fibers are terminated in OnDestroy so
 * neither keeps driving the transform afterwards. ShowCorrectReward hides all four reward visuals
 * and then shows only the one matching the reward type.
 */
using System.Collections;
using Fibers;
using UnityEngine;

public class CoinAnimation : MonoBehaviour
{
	public GameObject Coin;
	public GameObject BronzeTicket;
	public GameObject SilverTicket;
	public GameObject GoldTicket;

	public AnimationCurve travelCurve;
	public AnimationCurve scaleCurve;

	Fiber animFiber = new Fiber();
	Fiber rotationFiber = new Fiber();

	public void StartAnimation(Vector3 posSource, Vector3 posDest, Vector3 scaleSource, Vector3 scaleDest)
	{
		animFiber.Start(Animate(posSource, posDest, scaleSource, scaleDest));
	}

	public void StartRotation(Vector3 rotSource, Vector3 rotDest)
	{
		rotationFiber.Start(AnimateRotation(Quaternion.Euler(rotSource), Quaternion.Euler(rotDest)));
	}

	public void StartRotation(Quaternion rotSource, Quaternion rotDest)
	{
		rotationFiber.Start(AnimateRotation(rotSource, rotDest));
	}

	/// <summary>
	/// The 0.4 second duration matches Animate, so a rotation started at the same moment ends
	/// together with the move.
	/// </summary>
	IEnumerator AnimateRotation(Quaternion rotSource, Quaternion rotDest)
	{
		float animDuration = 0.4f;

		yield return FiberAnimation.RotateTransform(transform, rotSource, rotDest, null, animDuration);
	}

	void OnDestroy()
	{
		animFiber.Terminate();
		rotationFiber.Terminate();
	}

	public IEnumerator Animate(Vector3 posSource, Vector3 posDest, Vector3 scaleSource, Vector3 scaleDest)
	{
		float animDuration = 0.4f;

		// Move and scale run together over the same 0.4 seconds, each eased by its own curve, and
		// Destroy runs only after both have finished.
		yield return FiberHelper.RunParallel
		(
			FiberAnimation.MoveTransform(gameObject.transform, posSource, posDest, travelCurve, animDuration),
			FiberAnimation.ScaleTransform(gameObject.transform, scaleSource, scaleDest, scaleCurve, animDuration)
		);

		Destroy(gameObject);
	}

	public void ShowCorrectReward(AchievementRewardType rewardType)
	{
		Coin.SetActive(false);
		BronzeTicket.SetActive(false);
		SilverTicket.SetActive(false);
		GoldTicket.SetActive(false);
		
		// A reward type with no case here leaves every visual hidden.
		switch(rewardType)
		{
			case AchievementRewardType.Coin: Coin.SetActive(true); break;
			case AchievementRewardType.TicketBronze: BronzeTicket.SetActive(true); break;
			case AchievementRewardType.TicketSilver: SilverTicket.SetActive(true); break;
			case AchievementRewardType.TicketGold: GoldTicket.SetActive(true); break;
		}
	}
}
