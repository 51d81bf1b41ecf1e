using System.Collections;
using UnityEngine;

/// <summary>
/// The power pieces start booster: turns random normal pieces into power pieces, the character
/// flying to each one.
/// </summary>
public class PowerPiecesBooster : BoosterAnimation
{
    [SerializeField]
    private int numberOfPieces = 3;

    public IEnumerator Animate(GameView gameView)
    {
        spineObject.PlayAnimation(0, "idle", true);

        yield return StartSequence(gameView, numberOfPieces.ToString(), L.Get("Rockets"));

        yield return gameView.board.ActivatePowerPiecesBooster(numberOfPieces, PlacePiece);

        yield return EndSequence();
    }

    private IEnumerator PlacePiece(Hex cell)
    {
        visualPivot.gameObject.SetActive(true);
        yield return MoveAndScaleBooster(cell.transform.position, 0.7f, Database.Curves.easeInOut, 0.5f);
    }
}
