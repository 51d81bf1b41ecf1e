// Stand-in for the maker's Spine helpers (SpineExtensions): play, queue and loop animations on a SkeletonAnimation, callable as extensions or as static calls.
using System.Collections;
using Spine;

public static class SpineExtensions
{
	public static bool HasAnimation(this SkeletonAnimation skeletonAnimation, string name)
	{
		return skeletonAnimation.skeleton.Data.FindAnimation(name) != null;
	}

	/// <summary>
	/// Plays at once on the track; with setToSetupPose the skeleton first returns to its setup pose.
	/// </summary>
	public static TrackEntry PlayAnimation(this SkeletonAnimation skeletonAnimation, int trackIndex, string name, bool loop = false, bool setToSetupPose = false)
	{
		if (setToSetupPose)
		{
			skeletonAnimation.skeleton.SetToSetupPose();
		}
		return skeletonAnimation.state.SetAnimation(trackIndex, name, loop);
	}

	public static TrackEntry AddAnimationInQueue(this SkeletonAnimation skeletonAnimation, int trackIndex, string name, bool loop = false, float delay = 0f)
	{
		return skeletonAnimation.state.AddAnimation(trackIndex, name, loop, delay);
	}

	public static void SetToSetupPose(this SkeletonAnimation skeletonAnimation)
	{
		skeletonAnimation.skeleton.SetToSetupPose();
	}

	/// <summary>
	/// The name of a "loop start" event keyed in the animation; the stand-in's animations have no
	/// events, so null (the loop then spans the whole animation).
	/// </summary>
	public static string GetRandomStartOfLoopEventName(this SkeletonAnimation skeletonAnimation, string animationName)
	{
		return null;
	}

	/// <summary>
	/// The "loop end" event matching a start event: none (null), as the animations have no events.
	/// </summary>
	public static string GetEndOfLoopEventName(this SkeletonAnimation skeletonAnimation, string animationName, string startEventName, bool random)
	{
		return null;
	}

	/// <summary>
	/// Loops the part of the animation between the two events (the whole animation when they are
	/// null) count times, or for as long as the fiber runs when count is negative.
	/// </summary>
	public static IEnumerator PlayLoopBetweenEvents(this SkeletonAnimation skeletonAnimation, string animationName, string startEventName, string endEventName, int count)
	{
		TrackEntry entry = skeletonAnimation.state.SetAnimation(0, animationName, true);
		for (int played = 0; count < 0 || played < count; played++)
		{
			float end = entry.Time + entry.EndTime;
			while (entry.Time < end)
			{
				if (skeletonAnimation.state.GetCurrent(0) != entry)
				{
					yield break;
				}
				yield return null;
			}
		}
		entry.Loop = false;
	}
}
