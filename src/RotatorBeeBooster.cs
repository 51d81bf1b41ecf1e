/*
 * Plays the rotator-bee booster. The spine track switches to action while the board runs
 * ActivateRotatorBee, which receives UpgradePowerBee and a cell. The booster then moves back to
 * the game view, waits, moves aside and calls EndSequence.
 */
using System;
using System.Collections;
using UnityEngine;

public class RotatorBeeBooster : BoosterAnimation
{
	public IEnumerator Animate(GameView gameView, Action<bool> wasBoosterUsed)
	{
		spineObject.state.SetAnimation(0, "idle", true);
		spineObject.state.SetAnimation(1, "active", false);
		yield return StartSequence(gameView, "COLOR", "SPLASH", 0f, 0.5f, true);
		spineObject.state.SetAnimation(0, "action", true);
		yield return gameView.board.ActivateRotatorBee(UpgradePowerBee, wasBoosterUsed);
		spineObject.state.SetAnimation(0, "idle", true);
		yield return MoveAndScaleBooster(gameView.transform.position, 1f, Database.Curves.easeInOut, 0.2f);
		yield return FiberHelper.Wait(0.4f);
		Vector3 position = visualPivot.transform.position;
		// Puts the booster half an element width plus its own visual size along x, keeping its
		// current y and z.
		position.x = gameView.GetElementSize().x * 0.5f + visualSize;
		yield return MoveAndScaleBooster(position, 1f, Database.Curves.easeInOut, 0.5f);
		yield return EndSequence();
	}

	private IEnumerator UpgradePowerBee(Hex cell)
	{
		yield return MoveAndScaleBooster(cell.transform.position, 0.6f, null, 0.2f);
		SingletonAsset<EffectManager>.Instance.SpawnBlast(cell.transform.position, gameObject.layer, PieceColor.Unknown, PieceType.Unknown);
	}
}
