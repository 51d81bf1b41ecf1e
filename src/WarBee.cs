/*
 * A piece that matches any color and, when cascaded, hits every occupied neighbouring cell. Its
 * removal shows a blast with sound and camera shake while it shrinks to nothing.
 */
using UnityEngine;
using System.Collections;
using NinjaUI;
using Fibers;

public class WarBee : Piece, IFlyIn {
	
	public override IEnumerator AnimateRemoval () {
		SingletonAsset<EffectManager>.Instance.SpawnBlast(transform.position + Vector3.back * 5, gameObject.layer, PieceColor.Unknown, PieceType.Unknown);
		Database.Sounds.BombExplosion.Play();

		// The shake runs on its own pooled fiber, so removal does not wait for it.
		FiberCtrl.Pool.Run(CameraShaker.ShakeDecreasing(0.5f, 10f, 30f), false);

		yield return FiberAnimation.ScaleTransform(transform, transform.localScale, Vector3.zero, null, 0.25f);
	}

	public IEnumerator AnimateFlyin (Vector3 pos) {
		var from = transform.position;

		Database.Sounds.powerFoodCreate.Play();

		yield return FiberAnimation.Animate(0.2f, AnimationCurve.EaseInOut(0, 0, 1, 1), t => {
			transform.position = Vector3.Lerp(from, pos, t);
		});
	}
	
	public override bool CompatibleWithColor(PieceColor otherColor) {
		return true;
	}
	
	public override bool IsShuffleable {
		get {
			return false;
		}
	}
	
	public override bool CanBeMovedToChainEnd {
		get
		{
			return true;
		}
	}

	public override void Cascade(Hex atCell, HitInfo info) {
		var neighboors = atCell.GetNeighboors();
		// Changes the incoming info before reuse, so each neighbour gets cause Cascade and the
		// multiplier plus one.
		info.cause = HitCause.Cascade;
		info.powerbeeMultiplier++;
		foreach(var cell in neighboors) {
			if(cell.piece != null) {
				cell.CalculateHitState(info);
			}
		}
	}
}
