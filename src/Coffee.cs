/*
 * A board piece that hops between hex cells. It plays move, dizzy, laugh and idle animations on
 * two Spine tracks and picks target cells for spreading and escaping. Its idle animation starts
 * after a random delay so that several pieces don't animate in sync. State changes through
 * SetState or, after a hit, at the end of AnimateJumpTo. The cell-choosing helpers read cell flags
 * and ask gameBoard whether a slug sits on a cell's piece.
 */
using UnityEngine;
using Spine;
using System.Collections;
using System.Collections.Generic;

public class Coffee : Piece
{
    [SerializeField]
    private DizzyStars dizzyStars;
    [SerializeField]
    private AnimationCurve moveWobble;

    public Hex CurrentCell { get; set; }
    public SpiderState State { get; private set; }

    private float idleAnimDelay;

    protected override void OnSpawned()
    {
        base.OnSpawned();

        dizzyStars.gameObject.SetActive(false);
        dizzyStars.Initialize();
        var idleAnimation = Spine.skeletonDataAsset.GetSkeletonData(true).FindAnimation("idle");
        if (idleAnimation != null)
        {
            // The delay falls between 0 and 75% of the idle clip; for a 2-second clip, it is at
            // most 1.5 seconds.
            idleAnimDelay = Random.Range(0f, idleAnimation.duration - idleAnimation.duration * 0.25f);
        }

        animFiber.Start(SetToIdleAnimation());
    }

    private System.Collections.IEnumerator SetToIdleAnimation(bool loop = true)
    {
        yield return FiberHelper.Wait(idleAnimDelay);
        Spine.PlayAnimation(0, "idle", loop);
    }

    /// <summary>
    /// Runs the jump on animFiber.
    /// </summary>
    public void JumpTo(Hex newCell, bool wasHit, bool lastWeb, float delay = 0)
    {
        animFiber.Start(AnimateJumpTo(newCell, wasHit, lastWeb, delay));
    }

    /// <summary>
    /// Sets the state. Returning to normal hides the dizzy stars, plays the laugh animation
    /// followed by idle and plays a sound.
    /// </summary>
    /// <param name="newState">New state.</param>
    public void SetState(SpiderState newState)
    {
        if (newState == SpiderState.Normal)
        {
            dizzyStars.gameObject.SetActive(false);
            Spine.PlayAnimation(0, "laugh");
            Spine.AddAnimationInQueue(0, "idle", true, idleAnimDelay);
            Database.Sounds.coffeeLaugh.Play();
        }
        State = newState;
    }

    public override bool IsPartOfVictoryAnimation
    {
        get { return false; }
    }

    public IEnumerator AnimateJumpTo(Hex newCell, bool wasHit, bool lastWeb, float delay = 0)
    {
        // Adjacency is measured from the old cell, so neighbours are read before CurrentCell is
        // replaced.
        var neighboors = new List<Hex>(CurrentCell.GetActiveNeighboors());
        var isNextTo = neighboors.Contains(newCell);
        // CurrentCell changes at once, before the delay and the animation, so cell queries made
        // during the hop already see the new cell.
        CurrentCell = newCell;
        var dest = newCell.transform.localPosition;
        // z = -5 draws the piece in front of the board while it moves and after it lands.
        dest.z = -5.0f;
        var from = transform.localPosition;

        yield return FiberHelper.Wait(delay);

        if (wasHit)
        {
            Database.Sounds.coffeeHit.Play();
            Spine.PlayAnimation(0, "dizzy", true);
            dizzyStars.gameObject.SetActive(true);
            dizzyStars.gameObject.SetLayerRecursively(gameObject.layer);
        }

        if (isNextTo)
        {
            if (!wasHit)
            {
                // The move clip plays on track 1, layered over whatever plays on track 0, such as
                // idle.
                Spine.PlayAnimation(1, "move", false);
                Database.Sounds.coffeeMove.Play();
            }

            yield return FiberAnimation.Animate(0.3f, (t) =>
            {
                transform.localPosition = Vector3.Lerp(from, dest, t);
            });
        }
        else
        {
            yield return FiberAnimation.Animate(0.3f, (t) =>
            {
                // A non-adjacent jump follows an arc whose height peaks at 300 units when t = 0.5
                // and returns to 0 on landing.
                transform.localPosition = Vector3.Lerp(from, dest, t) + Vector3.up * Mathf.Sin(t * Mathf.PI) * 300;
            });
        }

        if (wasHit)
        {
            // Only after the move does a hit turn the state into DizzyEscaped.
            State = SpiderState.DizzyEscaped;
        }

        if (lastWeb)
        {
            dizzyStars.gameObject.SetActive(false);
            Spine.PlayAnimation(1, "unhappy", true);
        }
        else
        {
            // A hit piece that is not on its last web stays dizzy and skips the chance of a laugh.
            if (wasHit)
                yield break;

            // A 10% chance of a laugh, which waits until track 1 (the move clip) has finished.
            if (Random.value < 0.1f)
            {
                while (Spine.AnimationState.GetCurrent(1) != null)
                    yield return null;
                Database.Sounds.coffeeLaugh.Play();
                Spine.PlayAnimation(0, "laugh");
                Spine.AddAnimationInQueue(0, "idle", true);
            }
        }

    }

    /// <summary>
    /// A cell can be trapped if it holds a Normal, PowerPiece or Muffin piece with no slug on it
    /// and is not already trapped.
    /// </summary>
    public bool IsCellCandidateForEntrapment(Hex cell)
    {
        return (cell.piece != null) &&
            !gameBoard.IsSlugAtPiece(cell.piece) &&
                (cell.piece.Type == PieceType.Normal || cell.piece.Type == PieceType.PowerPiece || cell.piece.Type == PieceType.Muffin) &&
                    !cell.Trapped;
    }

    public bool IsCellCandidateForEscape(Hex cell)
    {
        // A cell can be escaped to if it is enabled and trapped, has no pending hit to resolve,
        // and has no slug on its piece.
        return (!cell.Disabled) && (cell.Trapped) && (!cell.hitState.NeedResolving) && !gameBoard.IsSlugAtPiece(cell.piece);
    }

    /// <summary>
    /// Tries the shuffled neighbours first and returns the first escape candidate. Otherwise, it
    /// holds an equal-weight lottery over every board cell that is an escape candidate and is not
    /// the CurrentCell of any piece in allSlugs. The neighbour pass does not check allSlugs.
    /// </summary>
    public Hex FindCellForEscape(List<Hex> boardCells, List<Coffee> allSlugs)
    {
        var current = CurrentCell;
        var neighboors = new List<Hex>(current.GetActiveNeighboors());

        neighboors.Shuffle();
        for (int i = 0; i < neighboors.Count; i++)
        {
            var c = neighboors[i];
            if (IsCellCandidateForEscape(c))
                return c;
        }
        var lottery = new Lottery<Hex>();

        for (int o = 0; o < boardCells.Count; o++)
        {
            var c = boardCells[o];

            if (!IsCellCandidateForEscape(c))
                continue;

            bool found = false;
            for (int s = 0; s < allSlugs.Count; s++)
            {
                var slug = allSlugs[s];
                if (slug.CurrentCell == c)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
                lottery.Add(1, c);
        }
        return lottery.PickRandomItem(false);
    }

    /// <summary>
    /// Looks only at shuffled neighbours that are not in occupiedCells. It prefers a cell that can
    /// be trapped, then one that can be escaped to, and returns null when neither exists.
    /// </summary>
    public Hex FindCellToSpread(List<Hex> boardCells, List<Hex> occupiedCells)
    {
        var current = CurrentCell;
        var neighboors = new List<Hex>(current.GetActiveNeighboors());
        neighboors.Shuffle();

        for (int i = 0; i < neighboors.Count; i++)
        {
            var c = neighboors[i];
            if (!occupiedCells.Contains(c) && IsCellCandidateForEntrapment(c))
                return c;
        }

        for (int i = 0; i < neighboors.Count; i++)
        {
            var c = neighboors[i];
            if (!occupiedCells.Contains(c) && IsCellCandidateForEscape(c))
                return c;
        }

        return null;
    }

    public enum SpiderState
    {
        Normal,
        Dizzy,
        DizzyEscaped
    }

}
