/*
 * Plays the free one-move variant with no prompt and no callback. It opens the booster, pops the
 * label in, runs the centered intro, grants one move through AddMoves and exits to the right.
 */
using Fibers;
using Spine;
using Spine.Unity;
using System.Collections;
using VelviNia.Validation;
using UnityEngine;

public class ExtraMovesFreeBooster : ExtraMovesBooster {

    protected override int Moves {
        get {return 1; }
    }

    public IEnumerator Animate(GameView gameView, ScoreBar scoreBar, int numActions) {
        
        spineObject.PlayAnimation(0, "open", false);
        // This scale fiber runs on the shared pool, so OnDisable in the base class does not
        // terminate it.
        FiberCtrl.Pool.Run(FiberAnimation.ScaleTransform(movesLabel.transform,
            Vector3.zero, movesLabel.transform.localScale, null, 0.3f));
        spineObject.AddAnimationInQueue(0, "open_idle", true);
        StartCoroutine(PlayExtraMovesSound());

        yield return StartSequence(gameView, L.Get("1 Extra"), L.Get("Move"));

        yield return FiberHelper.Wait(0.5f);

        yield return AddMoves();

        Vector3 target = visualPivot.position;
        target.x = gameView.GetElementSize().x * 0.5f + visualSize;
        yield return MoveAndScaleBooster(target, 1f, Database.Curves.easeInOut, 0.5f);

        yield return EndSequence();
    }
}
