/*
 * A non-moving piece that counts down a number of moves before it opens. When it is open and joins
 * a chain, it recolours its coloured neighbours to the chain's colour and records their old
 * colours, so removal from the chain restores them. PreMove runs once per move: it lowers the
 * countdown, or it resets the countdown to Cooldown if the muffin was still part of the resolved
 * chain. UpdateState keeps the badge, the counter label and the Spine open or closed animations in
 * step with the countdown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Fibers;

public class Muffin : Piece
{
	[SerializeField] private Transform gfxPivot;
	[SerializeField] private UISprite shimmer;
	[SerializeField] private AnimationCurve popupCurve;
	[SerializeField] private UISprite badge;
	[SerializeField] private UILabel counterLabel;

	/// <summary>
	/// Moves needed between activations; UpdateFromCellInfo replaces it with the cell's fillAmount.
	/// </summary>
	private int Cooldown = 2;

	private int MovesUntilReady { get; set; }

	/// <summary>
	/// Neighbours recoloured by the current chain, mapped to the colours they had before. It is
	/// cleared on spawn, on each move and on each new chain.
	/// </summary>
	private Dictionary<Piece, PieceColor> originalColors = new Dictionary<Piece, PieceColor>();

	private bool isPartOfResolvedChain = false;

	public override bool IsShuffleable { get { return false; } }

	public override void UpdateFromCellInfo (Level.CellInfo cellInfo)
	{
		Cooldown = cellInfo.fillAmount;
		// The starting countdown is capped at Cooldown: fillAmount 3 with startFill 5 gives 3
		// moves.
		MovesUntilReady = Mathf.Min (Cooldown, cellInfo.startFill);
		UpdateState();
	}

	protected override void OnSpawned ()
	{
		gfxPivot.localPosition = Vector3.zero;
		originalColors.Clear ();
		base.OnSpawned ();
		UpdateState();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override PieceColor PieceColor
	{
		get { return PieceColor.Unknown; }
		set { base.PieceColor = PieceColor.Unknown; }
	}

	public override bool Removable {get { return false; }} 

	public override bool IsDraggable {
		get {
			if (gameBoard.IsSlugAtPiece (this)) {
				return false;
			}
			return MovesUntilReady <= 0;
		}
	}

	//----------------------------------------------------------------------
	// GAME LOOP
	//----------------------------------------------------------------------
	public override void PreMove()
	{
		// With Cooldown 2, an open muffin used in a chain goes back to 2, then to 1 and 0 over the
		// next moves, and opens again at 0.
		if (MovesUntilReady > 0) {
			--MovesUntilReady;
		} else if (isPartOfResolvedChain) {
			//Can't propagate blast, fail and reset countdown.
			MovesUntilReady = Cooldown;
		}
		UpdateState();
		originalColors.Clear ();
		isPartOfResolvedChain = false;
	}

	private void UpdateState()
	{
		badge.gameObject.SetActive(MovesUntilReady > 0);
		shimmer.gameObject.SetActive(false);

		global::Spine.TrackEntry trackEntry = spine.state.GetCurrent(0); //check base layer

		if(MovesUntilReady > 0)
		{
			// The close transition plays only when the animation is not already idle, so repeated
			// updates don't restart it.
			if(trackEntry != null && trackEntry.animation.name != "idle")
			{
				spine.PlayAnimation(0, "close", false);
				spine.AddAnimationInQueue(0, "idle", true);
			}
			counterLabel.text = MovesUntilReady.ToString();
		}
		else {
			if(trackEntry != null && trackEntry.animation.name != "idle_open")
			{
				// The activation sound plays only on the step from closed idle to opening.
				if (trackEntry.Animation.name == "idle")
				{
					Database.Sounds.muffinActivated.Play();
				}
				spine.PlayAnimation(0, "open", false);
				spine.AddAnimationInQueue(0, "idle_open" ,true);
			}
		}
	}

	public override void OnAddedToChain (List<Hex> chain)
	{
		base.OnAddedToChain (chain);
		Hex hex = GameBoard.Instance.FindCellWithPiece(this);

		if(hex.Trapped){
			return;
		}

		// Works on a copy of the neighbour list.
		List<Hex> neighbours = new List<Hex>(hex.GetActiveNeighboors());
		PieceColor color = GameBoard.Instance.GetColorFromChain (chain);
		originalColors.Clear ();
		isPartOfResolvedChain = true; //set before color change to prevent double activiation

		foreach (Hex neighbor in neighbours)
		{
			if (neighbor.piece != null && neighbor.piece.Type.HasColor())
			{
				originalColors.Add (neighbor.piece, neighbor.piece.PieceColor);
				neighbor.piece.PieceColor = color;
			}
		}

		// A chain colour named X selects the animation "idle_open_x" if the skeleton has one;
		// otherwise the plain "idle_open" loop plays.
		var animName = string.Format("idle_open_{0}", color.ToString().ToLower());
		var selectedAnim = this.spine.state.Data.skeletonData.Animations.Find(a => a.name == animName);
		if (selectedAnim == null) {
			spine.PlayAnimation(0, "idle_open", true);
		} else {
			spine.PlayAnimation(0, selectedAnim.Name, true);
		}		
		shimmer.transform.ScaleTransform(Vector3.zero, Vector3.one, popupCurve, 0f);
	}

	protected override IEnumerator AnimateSelected ()
	{
		yield break;
	}

	protected override IEnumerator AnimateUnSelected ()
	{
		yield break;
	}

	protected override void UpdateSprites ()
	{
		//no updates
	}

	public override void OnRemovedFromChain ()
	{
		base.OnRemovedFromChain ();

		// Putting back every recorded neighbour colour cancels the recolouring done in
		// OnAddedToChain.
		isPartOfResolvedChain = false;
		if(originalColors != null){
			foreach (var originalColor in originalColors) {
				originalColor.Key.PieceColor = originalColor.Value;
			}
		}

		spine.PlayAnimation(0, "idle_open", true);
	}

	public override bool HasGravity
	{
		get { return false; }
	}

	public override bool CompatibleWithColor(PieceColor otherColor)
	{
		return true;
	}
}
