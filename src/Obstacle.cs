/*
 * A static piece that absorbs a number of hits before it can be removed, showing one child object
 * per remaining hit point. Hit lowers the count at most once until ResetHitState clears wasHit,
 * and it ignores preview hits. AnimateHitState then plays a sound, a shake and a blast effect, and
 * refreshes the visible pivot. The public layers field mirrors the hit count.
 */
using System.Collections.Generic;
using UnityEngine;

public class Obstacle : Piece
{
	/// <summary>
	/// Set by the first real Hit; it blocks further decrements until ResetHitState.
	/// </summary>
	private bool wasHit;
	private int hitsLeft;
	public List<GameObject> pivotPerHitpoint;

	public override void UpdateFromCellInfo(Level.CellInfo cellInfo)
	{
		base.UpdateFromCellInfo(cellInfo);
		// An obstacle always needs at least one hit, so a fillAmount of 0 becomes 1.
		HitsLeft = Mathf.Max(cellInfo.fillAmount, 1);
		layers = hitsLeft;
		UpdateSprite();
	}

	public override bool IsDraggable
	{
		get { return false; }
	}

	public override bool IsShuffleable
	{
		get { return false; }
	}

    public override bool HasGravity
	{
		get { return false; }
	}

    public override int GetPoints (HitCause cause)
    {
        return GameConstants.POINTS_FOR_OBSTACLE;
    }

    public override void PreviewHitState ()
    {
        HitsLeft = HitsLeft;
    }

    public override bool IsPartOfVictoryAnimation
    {
        get
        {
            return false;
        }
    }

    public override void Hit (Hex atCell, HitInfo info)
    {
        if (wasHit || info.preview) {
            return;
        }

        --HitsLeft;
		layers = hitsLeft;
        wasHit = true;
    }

    public override void AnimateHitState ()
    {
        Database.Sounds.chocolateRemove.Play();

        animFiber.Start(transform.ShakeLocalPosition(transform.localPosition, null, 0.4f, 5, 25, transform.position.x*0.5f));

        SingletonAsset<EffectManager>.Instance.SpawnRockBlast(transform.position, gameObject.layer);

		ApplyHitState();
		UpdateSprite();
    }

    public override void ResetHitState ()
    {
        wasHit = false;
    }

    /// <summary>
    /// Removable once all hits are used up; the HitCause doesn't matter.
    /// </summary>
    public override bool CanBeRemoved(HitCause cause)
    {
        return HitsLeft < 1;
    }
    
    //----------------------------------------------------------------//
    public int HitsLeft
    {
        get { return this.hitsLeft; }
        set { this.hitsLeft = value; }
    }

    //----------------------------------------------------------------//
    public void UpdateSprite()
    {
        // The count is clamped to the available pivots, so 5 hits left with 3 pivots shows index
        // 2. Zero hits left shows index 0.
        int hitsShown = Mathf.Clamp(hitsLeft, 1, pivotPerHitpoint.Count);
        for(int i = 0; i < pivotPerHitpoint.Count; ++i)
        {
            pivotPerHitpoint[i].SetActive(hitsShown -1 == i);
        }
    }
}
