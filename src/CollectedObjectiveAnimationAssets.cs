using System.Collections.Generic;
using UnityEngine;

public class CollectedObjectiveAnimationAssets : ScriptableObject
{
	/// <summary>
	/// Fallback curves used when an asset's chosen travel or scale curve has no keys.
	/// </summary>
	public AnimationCurve DefaultTravelCurve = AnimationCurve.EaseInOut(0f, 0f, 0.5f, 1f);
	public AnimationCurve DefaultScaleCurve = AnimationCurve.EaseInOut(0f, 0f, 0.5f, 1f);

	public List<CollectedObjectiveAsset> AnimationAssets = DefaultAnimationAssets();

	/// <summary>
	/// What an asset holds before any data is set: one entry per animation type, named after it,
	/// with the default curves.
	/// </summary>
	private static List<CollectedObjectiveAsset> DefaultAnimationAssets()
	{
		var assets = new List<CollectedObjectiveAsset>();
		foreach (CollectedObjectiveAnimationType type in System.Enum.GetValues(typeof(CollectedObjectiveAnimationType)))
		{
			assets.Add(new CollectedObjectiveAsset
			{
				Type = type,
				SpriteName = type.ToString(),
				SpriteSize = new Vector2(80f, 80f),
				TravelCurve = new AnimationCurve(),
				TravelCurveSlow = new AnimationCurve(),
				ScaleCurve = new AnimationCurve(),
				ScaleCurveSlow = new AnimationCurve(),
				YPositionOffset = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f))
			});
		}
		return assets;
	}
}
