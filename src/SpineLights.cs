/*
 * Animates chasing lights on the slots of a Spine skeleton, in the editor as well as in play. The
 * slots must be named "1", "2" and so on in sequence. mode selects the pattern: 1 runs Anim2, and
 * any other value runs Anim. Update re-runs Go whenever mode changes, which rebuilds the slot list
 * and restarts the fiber. The fiber is stepped by hand every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;

[ExecuteInEditMode]
public class SpineLights : MonoBehaviour {
	private SkeletonAnimation skeletonAnimation;
	/// <summary>
	/// The Manual bucket means the fiber advances only through the Step call in Update.
	/// </summary>
	private Fibers.Fiber animFiber = new Fibers.Fiber(Fibers.FiberBucket.Manual);
	public int mode = 0;
	public float interval = 0.25f;
	public Color darkColor = Color.black;
	public Color brightColor = Color.white;
	List<Slot> slots = new List<Slot>();
	private int lastMode = -1;
	
	private void Go ()
	{
		skeletonAnimation = GetComponent<SkeletonAnimation> ();
		slots.Clear ();
		int slotNumber = 1;
		// Collects consecutively numbered slots until the first missing number; slots 1, 2, 3 and
		// 5 yield only 1 to 3.
		while (skeletonAnimation.skeleton != null ) {
			Slot slot = skeletonAnimation.skeleton.FindSlot (slotNumber.ToString ());
			if (slot == null)
				break;
			slots.Add (slot);
			slotNumber++;
		}
		switch (mode) {
		default:
			animFiber.Start (Anim ());
			break;
		case 1:
			animFiber.Start (Anim2 ());
			break;
		}

	}
	
	void Update ()
	{
		// Go collects the slots anew on every run.
		if (lastMode != mode) {
			Go ();
			lastMode = mode;
		}
		animFiber.Step ();
	}
	
	/// <summary>
	/// Each slot in turn dims from bright to dark over 0.1 seconds, holds for interval, then
	/// brightens again; a 0.5-second pause follows each pass.
	/// </summary>
	IEnumerator Anim ()
	{
		while (true) {
			foreach (Slot slot in slots) {
				yield return FiberAnimation.Animate (0.1f, t => slot.SetColor (Color.Lerp (brightColor, darkColor, t)));
				yield return FiberHelper.Wait (interval);
				yield return FiberAnimation.Animate (0.1f, t => slot.SetColor (Color.Lerp (brightColor, darkColor, 1 - t)));
			}
			yield return FiberHelper.Wait (0.5f);
		}
	}
	
	void All (Color c)
	{
		foreach (Slot slot in slots)
			slot.SetColor (c);
	}
	
	/// <summary>
	/// With everything dark, each slot lights in turn and dims again. Then all slots blink five
	/// times, one interval dark and one interval bright.
	/// </summary>
	IEnumerator Anim2 ()
	{
		while (true) {
			All (darkColor);
			foreach (Slot slot in slots) {
				yield return FiberAnimation.Animate (0.1f, t => slot.SetColor (Color.Lerp (brightColor, darkColor, 1 - t)));
				yield return FiberHelper.Wait (interval);
				yield return FiberAnimation.Animate (0.1f, t => slot.SetColor (Color.Lerp (brightColor, darkColor, t)));
			}
			for (int i = 0; i < 5; i++) {
				yield return FiberHelper.Wait (interval);
				All (darkColor);
				yield return FiberHelper.Wait (interval);
				All (brightColor);
			}
		}
	}
}
