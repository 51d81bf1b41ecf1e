/*
 * Plays the color destroyer booster: looping idle on track 0 and a one-shot random animation on
 * track 1, the shared intro, then the board activation, where PlacePiece flies the booster to each
 * cell it is given at half scale.
 */
using UnityEngine;
using System.Collections;
using Fibers;
using Spine;
using Spine.Unity;

public class ColorDestroyerBooster : BoosterAnimation {

    public IEnumerator Animate(GameView gameView) {
        spineObject.state.SetAnimation(0, "idle", true);
        spineObject.state.AddAnimation(1, "random", false, 0f);

        yield return StartSequence(gameView, L.Get("Sweet"), L.Get("Shake"));

        yield return gameView.board.ActivateColorDestroyer(PlacePiece);

        yield return EndSequence();

        yield return FiberHelper.Wait(0.6f);
    }

    private IEnumerator PlacePiece(Hex cell) {
        yield return MoveAndScaleBooster(cell.transform.position, 0.5f, Database.Curves.easeInOut, 1f);
    }
}
