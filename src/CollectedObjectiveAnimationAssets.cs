/*
 * Holds default travel and scale curves plus the list of per-type collected-objective assets.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectedObjectiveAnimationAssets : ScriptableObject
{
	public AnimationCurve DefaultTravelCurve;
	public AnimationCurve DefaultScaleCurve;

	public List<CollectedObjectiveAsset> AnimationAssets;
}
