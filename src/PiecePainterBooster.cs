/*
 * Plays the piece painter booster: the intro, then board-driven painting in which PaintCell flies
 * the booster to a cell, plays a color-specific shoot animation and spawns a blast. It ends with
 * an exit to the right. wasBoosterUsed is handed to the board unchanged.
 */
using Fibers;
using Spine;
using Spine.Unity;
using System.Collections;
using System;
using VelviNia.Foundation;
using UnityEngine;

public class PiecePainterBooster : BoosterAnimation {

    /// <summary>
    /// Spine positions for painting and for idling; Animate resets to the idle one before and after
    /// painting.
    /// </summary>
    [SerializeField]
    private Transform activePivot;
    [SerializeField]
    private Transform idlePivot;
    [SerializeField]
    private float activeScale = 0.4f;

    public IEnumerator Animate(GameView gameView, Action<bool> wasBoosterUsed) {

        spineObject.PlayAnimation(0, "idle", true);
        spineObject.transform.position = idlePivot.position;

        yield return  StartSequence(gameView, L.Get("Cream"), L.Get("Chaos"));

        yield return gameView.board.ActivatePiecePainter(PaintCell, wasBoosterUsed);

        spineObject.PlayAnimation(0, "idle", true);
        spineObject.transform.position = idlePivot.position;

        Vector3 target = visualPivot.transform.position;
        target.x = gameView.GetElementSize().x * 0.5f + visualSize;
        yield return MoveAndScaleBooster(target, 1f, Database.Curves.easeInOut, 0.5f);

        yield return EndSequence();
    }

    private IEnumerator PaintCell(Hex cell, PieceColor color) {
        
        spineObject.transform.position = activePivot.position;
        // A quick 0.1 s hop that shrinks the booster to activeScale, which is 0.4 by default.
        yield return MoveAndScaleBooster(cell.transform.position, activeScale, null, 0.1f);

        // The animation name follows the color; a value named Blue, for example, gives shoot_blue.
        string animName = "shoot_" + color.ToString().ToLower();
        spineObject.PlayAnimation(0, animName, true);
        Database.Sounds.pastryBagSplash.Play();
        yield return new Fiber.Wait(0.1f);

        SingletonAsset<EffectManager>.Instance.SpawnBlast(cell.transform.position, gameObject.layer, color, PieceType.Unknown);
     }
}
