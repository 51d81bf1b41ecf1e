/*
 * Sets the coin label and plays a scale pulse on it. The fiber is created with the manual bucket,
 * so it advances only when Update calls Step once per frame.
 */
using System.Collections;
using Fibers;
using UnityEngine;

public class CoinPanel : MonoBehaviour
{
	public UISprite icon;
	public UILabel coins;
	public AnimationCurve scaleCurve;

	Fiber animFiber = new Fiber(FiberBucket.Manual);
	
	void Start()
	{
	}

	void Update()
	{
		animFiber.Step();
	}

	public void AnimateCoins(int totalCoins, bool updateCoinText = true, float soundPitch = 1f)
	{
		if (updateCoinText)
		{
			coins.text = totalCoins.ToString();
		}
		
		animFiber.Start(Animate());
	}

	void OnDestroy()
	{
		animFiber.Terminate();
	}
	
	IEnumerator Animate()
	{
		float dur = 0.4f;
		// The label grows from 1 to 1.4 on x and y over 0.4 seconds, and z stays at 1.
		float scale = 1.4f;
		Vector3 scaleBegin = new Vector3(1f, 1f, 1f);
		Vector3 scaleEnd = new Vector3(scale, scale, 1f);

		yield return FiberAnimation.ScaleTransform(coins.transform, scaleBegin, scaleEnd, scaleCurve, dur);
	}
}
