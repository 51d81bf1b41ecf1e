/*
 * Plays the free rocket booster: after the intro the board places one power piece, and PlacePiece
 * flies the booster to that cell at 0.7 scale over one second, then hides it.
 */
using UnityEngine;
using Fibers;
using System.Collections;

public class PowerPieceFreeBooster : BoosterAnimation {

    public IEnumerator Animate(GameView gameView) {

        spineObject.state.SetAnimation(0, "idle", true);

        yield return StartSequence(gameView, "1", L.Get("Rocket"));

        yield return gameView.board.ActivatePowerPiecesBooster(1, PlacePiece);

        yield return EndSequence();
    }

    private IEnumerator PlacePiece(Hex cell) {

        yield return MoveAndScaleBooster(cell.transform.position, 0.7f, Database.Curves.easeInOut, 1f);

        visualPivot.gameObject.SetActive(false);
    }
}
