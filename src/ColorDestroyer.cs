/*
 * A booster piece that, when it cascades, hits every TimeBomb, Normal, Present and PowerPiece cell
 * of one chosen color, as well as any obstacle next to those cells. Cascade stores the hit info
 * and the positions of the matched pieces. AnimateRemoval then uses them: it pulses the piece,
 * pops it, and spawns an explosion at each stored position. Cascade must therefore run before
 * AnimateRemoval. In aftermath mode the waits shrink and the pops share one sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelviNia.Foundation;

public class ColorDestroyer : Piece, IFlyIn
{
    public Transform gfxPivot;

    private HitInfo hitInfo;
    private bool activated;

    private List<Vector3> effectPositions = new List<Vector3>();

    protected override void OnSpawned()
    {
        gfxPivot.localScale = Vector3.one;
        activated = false;
        randomAnimationFiber.Start(PlayRandomAnimationCr());
        base.OnSpawned();
    }

    /// <summary>
    /// Until the piece is activated, it plays the random clip every 5 to 8 seconds and then returns
    /// to idle.
    /// </summary>
    protected override IEnumerator PlayRandomAnimationCr()
    {
        while (!activated)
        {
            yield return FiberHelper.Wait(UnityEngine.Random.Range(5.0f, 8.0f));
            spine.PlayAnimation(0, "random", false);
            spine.AddAnimationInQueue(0, "idle", true);
        }
    }

    public override IEnumerator AnimateRemoval()
    {
        // Moves the graphic 5 units toward the camera so the pulse draws over its neighbours.
        gfxPivot.localPosition += Vector3.back * 5;
        activated = true;
        randomAnimationFiber.Terminate();
        spine.PlayAnimation(1, "active", false);

        // A normal pulse lasts 1 second; in aftermath it lasts 0.1 seconds.
        float duration = 1;

        if (hitInfo.afterMath)
            duration = 0.1f;

        if (!hitInfo.preview)
        {
            if (!hitInfo.afterMath)
                Database.Sounds.multicolorMuffinAction.Play();
        }

        yield return FiberAnimation.Animate(duration, (t) =>
        {
            // Scales from 1 to 1.5 with a sine ease-out; at t = 0.5, the scale is about 1.35.
            gfxPivot.localScale = Vector3.one * (1 + Mathf.Sin(t * Mathf.PI * 0.5f) * 0.5f);

        });

        SingletonAsset<EffectManager>.Instance.SpawnToppingExplosion(transform.position + Vector3.back, gameObject.layer);
        Database.Sounds.foodPop.Play();

        yield return FiberAnimation.ScaleTransform(transform, transform.localScale, Vector3.zero, null, 0.05f);

        // In aftermath, all explosions spawn with no wait and one shared pop sound; otherwise each
        // position gets its own pop and a 0.05-second gap.
        float popWait = 0.05f;
        if (hitInfo.afterMath)
            popWait = 0;

        if (hitInfo.afterMath)
            Database.Sounds.foodPop.Play();

        for (int i = 0; i < effectPositions.Count; i++)
        {
            var p = effectPositions[i];
            if (!hitInfo.afterMath)
                Database.Sounds.foodPop.Play();
            SingletonAsset<EffectManager>.Instance.SpawnToppingExplosion(p, gameObject.layer);
            yield return FiberHelper.Wait(popWait);
        }
    }

    public IEnumerator AnimateFlyin(Vector3 pos)
    {
        var from = transform.position;

        Database.Sounds.powerFoodCreate.Play();

        yield return FiberAnimation.Animate(0.2f, AnimationCurve.EaseInOut(0, 0, 1, 1), (t) =>
        {
            transform.position = Vector3.Lerp(from, pos, t);
        }, false);
    }


    #region implemented abstract members of Piece

    public override PieceColor PieceColor
    {
        get { return PieceColor.Unknown; }
        // Any assigned color is ignored; the piece always stays Unknown.
        set { base.PieceColor = PieceColor.Unknown; }
    }

    public override bool IsShuffleable
    {
        get { return false; }
    }

    public override bool CompatibleWithColor(PieceColor otherColor)
    {
        // It matches every color, which lets it join any chain.
        return true;
    }

    public override bool CanBeMovedToChainEnd
    {
        get { return true; }
    }

    public override void Cascade(Hex atCell, HitInfo info)
    {
        effectPositions.Clear();
        // Gathers the candidate cells of four types; color filtering happens in the loop below.
        var cells = gameBoard.GetCellsWithPieceType(PieceType.TimeBomb);
        cells.AddRange(gameBoard.GetCellsWithPieceType(PieceType.Normal));
        cells.AddRange(gameBoard.GetCellsWithPieceType(PieceType.Present));
        cells.AddRange(gameBoard.GetCellsWithPieceType(PieceType.PowerPiece));
        hitInfo = info;
        hitInfo.cause = HitCause.Cascade;
        // Outside aftermath, timing is pushed back 20 and then rises by one per matching cell, so
        // from 5 the hits land at 26, 27 and so on. In aftermath, every hit shares timing 0.
        hitInfo.powerbeeMultiplier++;
        if (hitInfo.afterMath)
            hitInfo.timing = 0;
        else
            hitInfo.timing += 20;
        PieceColor color = GetPieceColor(info, atCell);
        for (int i = 0; i < cells.Count; i++)
        {
            var cell = cells[i];
            // Skips empty cells and cells whose piece has a different color.
            if (cell.piece == null || cell.piece.PieceColor != color) continue;
            if (!info.afterMath)
                hitInfo.timing++;
            cell.CalculateHitState(hitInfo);
            var neighbors = cell.GetActiveNeighboors();
            foreach (var neighborCell in neighbors)
            {
                if (neighborCell.piece != null)
                {
                    // Among the neighbours, only Obstacle and JumperMonsterObstacle pieces are
                    // hit; other neighbouring pieces are left alone.
                    if (neighborCell.piece.Type == PieceType.Obstacle || neighborCell.piece.Type == PieceType.JumperMonsterObstacle)
                    {
                        neighborCell.CalculateHitState(hitInfo);
                    }
                }
            }
            effectPositions.Add(cell.piece.transform.position);
        }
    }

    #endregion

    /// <summary>
    /// In an aftermath cascade, it picks a random board cell's color; if that cell is empty, it
    /// takes the first filled cell in shuffled order. In other cascades, it uses
    /// lastCascadingColor, and for drags it uses dragChainColor. On a board with no pieces, the
    /// result stays Unknown.
    /// </summary>
    private PieceColor GetPieceColor(HitInfo info, Hex cell)
    {
        PieceColor pieceColor = PieceColor.Unknown;

        if (info.cause == HitCause.Cascade)
        {
            if (info.afterMath)
            {
                var cells = new List<Hex>(gameBoard.BoardCells);
                cells.Shuffle();
                if (cells.Count > 0)
                {
                    int boardIndex = UnityEngine.Random.Range(0, cells.Count);
                    if (cells[boardIndex].piece == null)
                    {
                        for (int i = 0; i < cells.Count; i++)
                        {
                            if (cells[i].piece != null)
                            {
                                pieceColor = cells[i].piece.PieceColor;
                                break;
                            }
                        }
                    }
                    else
                    {
                        pieceColor = cells[boardIndex].piece.PieceColor;
                    }
                }
            }
            else
            {
                pieceColor = info.lastCascadingColor;
            }
        }
        else
        {
            pieceColor = info.dragChainColor;
        }

        return pieceColor;
    }
}
