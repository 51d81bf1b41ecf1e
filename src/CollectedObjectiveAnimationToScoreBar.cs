/*
 * Flies a collected-objective sprite between two points and then destroys it. AnimatePiece finds
 * the asset for a type, applies its sprite, shifts both endpoints in z and picks slow or normal
 * curves from the level session. When a chosen curve has no keys, it uses the shared default curve
 * instead. Animate runs travel and scale in parallel, then the overridable disappearing step.
 */
using Fibers;
using VelviNia.Foundation;
using UnityEngine;
using System.Collections;

public class CollectedObjectiveAnimationToScoreBar : MonoBehaviour
{
	[SerializeField]
	protected CollectedObjectiveAnimationAssets collectedObjectiveAnimationAssets;
	[SerializeField]
	protected UISprite	animationSprite;

    public virtual IEnumerator AnimatePiece(CollectedObjectiveAnimationType type, Vector3 posFrom, Vector3 posTo, float specialZPosition, float duration = 0)
    {
        // Takes the first list entry whose Type matches; a type with no entry makes the coroutine
        // throw before anything is drawn.
        CollectedObjectiveAsset collectedObjectiveAsset = GetCollectedObjectiveAsset(type);

        if (collectedObjectiveAsset == null)
            throw new System.MissingMemberException("[CollectedObjectiveAnimationAssets] Asset is missing for type: " + type);

        animationSprite.SpriteName = collectedObjectiveAsset.SpriteName;
        animationSprite.Size = collectedObjectiveAsset.SpriteSize;


        // Subtracting Vector3.back (0,0,-1) adds specialZPosition to z: posFrom (1,2,0) with 5
        // gives (1,2,5).
        Vector3 posSource = posFrom - Vector3.back * specialZPosition;
        Vector3 posDest = posTo - Vector3.back * specialZPosition;

        bool useSlowCollectionAnimation = ManagerRepository.Get<LevelSession>().Level.useSlowCollectionAnimations;

        AnimationCurve travelCurveToUse = useSlowCollectionAnimation ? collectedObjectiveAsset.TravelCurveSlow : collectedObjectiveAsset.TravelCurve;
        AnimationCurve scaleCurveToUse = useSlowCollectionAnimation ? collectedObjectiveAsset.ScaleCurveSlow : collectedObjectiveAsset.ScaleCurve;

        // A curve with no keys counts as unset for this asset, so the shared default is used
        // instead.
        if (travelCurveToUse.keys.Length <= 0)
        {
            travelCurveToUse = collectedObjectiveAnimationAssets.DefaultTravelCurve;
        }
        if (scaleCurveToUse.keys.Length <= 0)
        {
            scaleCurveToUse = collectedObjectiveAnimationAssets.DefaultScaleCurve;
        }

        yield return Animate(posSource, posDest, travelCurveToUse, scaleCurveToUse, collectedObjectiveAsset.YPositionOffset, duration);
    }

	protected CollectedObjectiveAsset GetCollectedObjectiveAsset(CollectedObjectiveAnimationType type)
	{
		foreach(CollectedObjectiveAsset asset in collectedObjectiveAnimationAssets.AnimationAssets)
		{
			if(asset.Type == type)
				return asset;
		}

		return null;
	}

    /// <summary>
    /// Hook for subclasses; the base version only waits one frame.
    /// </summary>
    protected virtual IEnumerator AnimateDisappearing()
    {
        yield return null;
    }

    protected IEnumerator Animate(Vector3 posSource, Vector3 posDest, AnimationCurve travelCurve, AnimationCurve scaleCurve, AnimationCurve yPositionOffsetCurve, float duration = 0 )
    {
        // Registered before the animation starts so the object is destroyed whenever this fiber
        // exits.
        yield return new Fiber.OnExit(() =>
        {
            Destroy(gameObject);
        });

        yield return FiberHelper.RunParallel(
            FiberAnimation.Animate(duration, travelCurve,
            t => {
                // Position is the travel-curve lerp plus twice the offset curve's value at the
                // same t, lifting the sprite vertically along its path.
                this.gameObject.transform.position = (FiberAnimation.LerpNoClamp(posSource, posDest, t) + (Vector3.up * yPositionOffsetCurve.Evaluate(t) * 2));
            }, false),
            FiberAnimation.ScaleTransform(this.gameObject.transform, Vector3.zero, Vector3.one, scaleCurve, duration));

        yield return AnimateDisappearing();
    }
}
