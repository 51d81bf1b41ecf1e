/*
 * Spawns a detached score-bar flight for a collected objective and yields until that flight
 * finishes. AnimateLarvaToScoreBar maps a piece colour to its food animation type and hands it to
 * AnimatePieceToPosition.
 */
using System.Collections;
using UnityEngine;

public class CollectedObjectiveController:MonoBehaviour
{
    [SerializeField] private CollectedObjectiveAnimationToScoreBar collectedObjectiveAnimationToScoreBarPrefab;
    public IEnumerator AnimateLarvaToScoreBar(PieceColor color,Vector3 posFrom,Vector3 posTo)
    {
        // Only blue, green, pink, red and yellow are mapped; any other colour ends the coroutine
        // at once with no animation.
        switch(color)
        {
            case PieceColor.Blue:
                yield return AnimatePieceToPosition(CollectedObjectiveAnimationType.FoodBlue, posFrom, posTo, 0f);
                break;
            case PieceColor.Green:
                yield return AnimatePieceToPosition(CollectedObjectiveAnimationType.FoodGreen, posFrom, posTo, 0f);
                break;
            case PieceColor.Pink:
                yield return AnimatePieceToPosition(CollectedObjectiveAnimationType.FoodPink, posFrom, posTo, 0f);
                break;
            case PieceColor.Red:
                yield return AnimatePieceToPosition(CollectedObjectiveAnimationType.FoodRed, posFrom, posTo, 0f);
                break;
            case PieceColor.Yellow:
                yield return AnimatePieceToPosition(CollectedObjectiveAnimationType.FoodYellow, posFrom, posTo, 0f);
                break;
        }
    }

    public virtual IEnumerator AnimatePieceToPosition(CollectedObjectiveAnimationType type, Vector3 posFrom, Vector3 posTo, float specialZPosition)
    {
        // A new instance is made on each call, so overlapping calls each fly their own copy.
        var anim = InstantiateAnimation();

        yield return anim.AnimatePiece(type, posFrom, posTo, specialZPosition, 0f);
    }


    protected virtual CollectedObjectiveAnimationToScoreBar InstantiateAnimation()
    {
        var result = Instantiate(collectedObjectiveAnimationToScoreBarPrefab);
        // Unparenting puts it at the scene root, and copying this object's layer lets the same
        // cameras as this controller render it.
        result.transform.parent = null;
        result.gameObject.SetLayerRecursively(gameObject.layer);
        return result;
    }
}
