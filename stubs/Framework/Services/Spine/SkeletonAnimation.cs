// Stand-in for the Spine runtime for Unity (SkeletonAnimation): keeps the animations set, queued and playing on each track and moves them on with the frame time; draws nothing.
using Spine;
using Spine.Unity;
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	/// <summary>
	/// Whether the starting animation loops.
	/// </summary>
	public bool loop;

	public float timeScale = 1f;

	/// <summary>
	/// The skin the skeleton starts with (applied again by <see cref="Reset"/>).
	/// </summary>
	public string initialSkinName;

	/// <summary>
	/// The starting animation (as set up in the prefab).
	/// </summary>
	[SerializeField]
	private string animationName;

	private SkeletonDataAsset dataAsset;
	private Spine.AnimationState animationState;
	private Skeleton skeletonInstance;

	public SkeletonDataAsset skeletonDataAsset
	{
		get
		{
			if (dataAsset == null)
			{
				dataAsset = new SkeletonDataAsset();
			}
			return dataAsset;
		}
	}

	public Spine.AnimationState state
	{
		get
		{
			if (animationState == null)
			{
				animationState = new Spine.AnimationState(new AnimationStateData(skeletonDataAsset.GetSkeletonData(true)));
				if (!string.IsNullOrEmpty(animationName))
				{
					animationState.SetAnimation(0, animationName, loop);
				}
			}
			return animationState;
		}
	}

	public Spine.AnimationState AnimationState
	{
		get { return state; }
	}

	public Skeleton skeleton
	{
		get
		{
			if (skeletonInstance == null)
			{
				skeletonInstance = new Skeleton(skeletonDataAsset.GetSkeletonData(true));
				skeletonInstance.SetSkin(initialSkinName);
			}
			return skeletonInstance;
		}
	}

	/// <summary>
	/// The animation playing on track 0 (else the starting one); setting it plays it there with
	/// <see cref="loop"/>, and an empty name clears the track.
	/// </summary>
	public string AnimationName
	{
		get
		{
			TrackEntry entry = state.GetCurrent(0);
			return entry != null ? entry.Animation.name : animationName;
		}
		set
		{
			animationName = value;
			if (string.IsNullOrEmpty(value))
			{
				state.ClearTrack(0);
			}
			else
			{
				state.SetAnimation(0, value, loop);
			}
		}
	}

	/// <summary>
	/// Starts the skeleton afresh: the initial skin, the setup pose and only the starting animation.
	/// </summary>
	public void Reset()
	{
		skeleton.SetSkin(initialSkinName);
		skeleton.SetToSetupPose();
		state.ClearTracks();
		if (!string.IsNullOrEmpty(animationName))
		{
			state.SetAnimation(0, animationName, loop);
		}
	}

	private void Update()
	{
		state.Update(Time.deltaTime * timeScale);
	}
}
