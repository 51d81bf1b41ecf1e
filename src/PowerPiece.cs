/*
 * A rotatable board piece that, when hit, cascades hits along a line through its cell in both
 * directions. Pressing it steps the stored direction, and Update eases the visual rotation toward
 * the effective direction each frame. Cascade hits its own cell first and then both halves of the
 * row, raising the multiplier and timing for each hit. EnsureGoodDirection steers the effective
 * direction away from directions already used. The flight and selection methods handle release,
 * layout and the wick sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VelviNia.Foundation;

public class PowerPiece : Piece, IFlyIn {
	/// <summary>
	/// Direction before the last press, which Update uses as the reference angle for the visual
	/// rotation.
	/// </summary>
	Direction prevDirection;
	AudioSource rocketWickAudioSource = null;
	public Transform shakePivot;

	Direction effectiveDirection;
	float visualRotation;

	public float shakeAmount = 1;
	public float shakeFreq = 60;
	/// <summary>
	/// Manual fiber, advanced only by the Step call in Update.
	/// </summary>
	Fibers.Fiber shakeAnim = new Fibers.Fiber(Fibers.FiberBucket.Manual);
	bool canBeRotated;

	public bool CanBeRotated {
		get { return canBeRotated; }
		set {
			canBeRotated = value;
			UpgradeBusyBee();
		}
	}
	
	protected override void OnSpawned() {
		base.OnSpawned();
		spine.PlayAnimation(0, "idle", true);
	}
	
	void OnDisable() {
		spine.skeleton.SetToSetupPose();
	}

	void UpgradeBusyBee() {
	}	
	
	public override void DoActionOnPressed () {
		if(!canBeRotated) return;
		
		prevDirection = direction;
		// Advances one step through the Direction values and wraps at COUNT, then EnsureUpright is
		// applied to the result.
		direction = (Direction)(((int)direction + 1) % (int)Direction.COUNT);
		direction = direction.EnsureUpright();
		effectiveDirection = direction;
	}

	string flyAnimation = "fly2";
	
	public override IEnumerator AnimateRemoval () {
		SingletonAsset<EffectManager>.Instance.SpawnPowerBlast(
			transform.position + Vector3.back * 5, gameObject.layer);
		Database.Sounds.powerPieceRelease.Play();
		var anim = spine.PlayAnimation(0, flyAnimation, false);
		yield return FiberHelper.Wait(anim.Animation.Duration);
		// Cleared after the fly animation's full duration, so the piece no longer responds to
		// presses.
		canBeRotated = false;
	}
	
	public IEnumerator AnimateFlyin (Vector3 pos) {
		var from = transform.position;

		effectiveDirection = direction;
		
		yield return FiberAnimation.Animate(0.2f, AnimationCurve.EaseInOut(0, 0, 1, 1), t => {
			transform.position = Vector3.Lerp(from, pos, t);
		});
	}
	
	public IEnumerator AnimateFlyout(int index, float y) {
		effectiveDirection = Direction.Up;
		
		yield return FiberHelper.Wait(0.2f);
		
		if(UIViewManager.Instance.CurrentOrientation == UIViewManager.Orientation.Portrait) {
			var from = transform.position;
			var to = transform.position;
			// Portrait lays pieces out along x, 40 apart; e.g. index 2 gives x 80, z -16.2.
			to.x = (float)index * 40;
			to.y = y;
			to.z = (-16f) + (-0.1f * index);
			yield return FiberAnimation.MoveTransform(transform, from, to, AnimationCurve.EaseInOut(0, 0, 1, 1), 0.3f);
		} else if(UIViewManager.Instance.CurrentOrientation == UIViewManager.Orientation.Landscape) {
			var from = transform.position;
			var to = transform.position;
			to.x = y;
			// Landscape swaps the axes: y becomes x, and pieces sit 100 apart on y, so index 2
			// gives y 200.
			to.y = (float)index * 100;
			to.z = (-16f) + (-0.1f * index);
			yield return FiberAnimation.MoveTransform(transform, from, to, AnimationCurve.EaseInOut(0, 0, 1, 1), 0.3f);
		}
	}

	void Update () {
		// Exponential smoothing: each frame closes 10 times deltaTime of the gap to the target
		// angle, which is one tenth of the gap at 100 fps.
		visualRotation = visualRotation + ((-DirectionExtension.AngleDegreesFromRotation(effectiveDirection, prevDirection.AngleDegrees())) - visualRotation) * Time.deltaTime * 10;
		transform.localRotation = Quaternion.Euler(0, 0, visualRotation);
		shakeAnim.Step();
	}
	
	public override PieceColor PieceColor
	{
		get {
			return base.PieceColor;
		}
		set {
			base.PieceColor = value;

			switch (value) {
			case PieceColor.Red:
				spine.skeleton.SetSkin("red");
				break;
			case PieceColor.Blue:
				spine.skeleton.SetSkin("blue");
				break;
			case PieceColor.Yellow:
				spine.skeleton.SetSkin("yellow");
				break;
			case PieceColor.Pink:
				spine.skeleton.SetSkin("pink");
				break;
			case PieceColor.Green:
				spine.skeleton.SetSkin("green");
				break;
			}
		}
	}
	
	protected override IEnumerator AnimateSelected () {
		//force it to stop first
		if(rocketWickAudioSource != null)
		{
			rocketWickAudioSource.Stop();
			GameObject.Destroy(rocketWickAudioSource.gameObject);
		}
		// Loops the wick sound while selected and keeps the handle, so unselecting or reselecting
		// can stop and destroy it.
		rocketWickAudioSource = Database.Sounds.rocketWick.Play(1,true);
		return base.AnimateSelected ();
	}
	
	protected override IEnumerator AnimateUnSelected () {
		if(rocketWickAudioSource != null)
		{
			rocketWickAudioSource.Stop();
			GameObject.Destroy(rocketWickAudioSource.gameObject);
		}
		return base.AnimateUnSelected ();
	}
	
	public override bool IsShuffleable
	{
		get {
			return false;
		}
	}

	public override bool CanBeMovedToChainEnd
	{
		get
		{
			var cell = gameBoard.FindCellWithPiece(this);
			return !cell.Trapped;
		}
	}

	public override void ResetHitState() {
		if(!canBeRotated)
			effectiveDirection = direction;
	}
	
	public override int GetPoints(HitCause cause) {
		return GameConstants.POWERPIECE_POINTS;
	}
	
	public override void Cascade(Hex atCell, HitInfo info) {
		if(!info.preview) {
			// Preview hits skip the event, so only real cascades are reported.
			ManagerRepository.Get<GameEventManager>().Emit(GameEventType.PowerbeeCascade, info, info.powerbeeMultiplier);
		}

		if(info.cascadeDirection.HasValue) {
			var directions = new List<Direction>();
			directions.Add(info.cascadeDirection.Value);
			// Uses the incoming cascade's direction as the used set, so the beam turns off the
			// line it was hit along when another direction is free.
			EnsureGoodDirection(directions);
		}
		
		atCell.markedDirections.Add(effectiveDirection);
		var cells = new List<Hex>();
		cells.Add(atCell);
		
		CascadeHits(cells, info);
		CascadeHits(atCell.GetRowOfNeighboors(effectiveDirection), info);
		CascadeHits(atCell.GetRowOfNeighboors(effectiveDirection.Opposite()), info);
	}
	
	void CascadeHits (List<Hex> cells, HitInfo info) {
		int i = 0;
		// Timing grows by one per cell, so cells further along the row are hit later; with
		// info.timing 5, the first cell gets 6.
		foreach(var cell in cells)
		    cell.CalculateHitState(new HitInfo { 
				cause = HitCause.Cascade,
				preview = info.preview,
				dragChainIndex = -1,
				powerbeeMultiplier = info.powerbeeMultiplier + 1,
				afterMath = info.afterMath,
				timing = info.timing + ++i,
				cascadeDirection = effectiveDirection,
				lastCascadingColor = PieceColor,
				powerPiecesInChain = info.powerPiecesInChain
			});
	}
	 
	public Direction EnsureGoodDirection (List<Direction> usedDirections) {
		var cell = gameBoard.FindCellWithPiece(this);
		// A trapped piece returns its direction and leaves effectiveDirection unchanged.
		if (cell.Trapped) {
			return direction;
		}

		effectiveDirection = direction;

		// Falls back to Up, then UpLeft, then UpRight, taking the first that differs from the
		// current direction and is unused; if none qualifies, the clashing direction stays.
		if (usedDirections.Contains(effectiveDirection)) {
			if(effectiveDirection != Direction.Up && !usedDirections.Contains(Direction.Up)) {
                effectiveDirection = Direction.Up;
            }
			else if(effectiveDirection != Direction.UpLeft && !usedDirections.Contains(Direction.UpLeft)) {
                effectiveDirection = Direction.UpLeft;
            }
			else if(effectiveDirection != Direction.UpRight && !usedDirections.Contains(Direction.UpRight))
		    {
                effectiveDirection = Direction.UpRight;
            }
		}
		return effectiveDirection;
	}
}
