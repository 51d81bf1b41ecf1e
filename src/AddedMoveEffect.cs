/*
 * Animates a spawned effect flying into the moves counter of the active score bar. Over 0.4
 * seconds it shrinks the object to zero while sliding it from where it spawned toward the bar's
 * moves pivot. With no game view the coroutine ends at once and nothing moves.
 */
using Fibers;
using System.Collections;
using UnityEngine;

public class AddedMoveEffect : SpawnedEffect
{
    [SerializeField]
    protected AnimationCurve movesScaleCurve;

    protected override IEnumerator AnimationLogic(params object[] parameters)
    {
        if (GameView.Instance == null)
        {
            yield break;
        }
        else
        {
            var startPosition = this.transform.position;
            // Reset to full size first so the shrink below always runs from one to zero.
            this.transform.localScale = Vector3.one;
            yield return FiberHelper.RunParallel(
                FiberAnimation.ScaleTransform(this.transform, this.transform.localScale, Vector3.zero, this.movesScaleCurve, 0.4f),
                FiberAnimation.Animate(
                    0.4f,
                    Database.Curves.easeIn,
                    (progress) =>
                    {
                        var t = Database.Curves.easeIn.Evaluate(progress);
                        // The target is read again on every frame, so the effect keeps following
                        // the pivot if the pivot moves during the flight.
                        var targetPos = GameView.Instance.GetActiveScoreBar().MovesPivot.position;

                        var x = Mathf.LerpUnclamped(startPosition.x, targetPos.x, t);
                        var y = Mathf.LerpUnclamped(startPosition.y, targetPos.y, t);

                        // Z is set to one less than the pivot's z rather than being interpolated.
                        this.transform.position = new Vector3(x, y, targetPos.z - 1);
                    },
                    false));
        }
    }
}
