/*
 * A bomb piece whose counter shows the turns left, taken from the level's bomb time on spawn.
 * Setting TurnsLeft updates the label, restarts the flash and speeds up the spine as the count
 * drops. Update steps the flash fiber, and despawning terminates it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VelviNia.Foundation;

public class TimeBomb : Piece {
	[SerializeField]
	UILabel counterLabel;
	[SerializeField]
	UISprite flash;
	int turnsLeft;
	readonly Fibers.Fiber flashFiber = new Fibers.Fiber(Fibers.FiberBucket.Manual);

	protected override void OnSpawned () {
		base.OnSpawned();

		var session = ManagerRepository.Get<LevelSession>();
		TurnsLeft = session.Level.bombTime;
	}

	public int TurnsLeft {
		get { return turnsLeft; }
		set {
			turnsLeft = value;
			counterLabel.text = turnsLeft.ToString();

			// Below 4 turns the flash repeats until restarted or terminated; otherwise it plays
			// once. Both cases need animateAtSpawn.
			if(turnsLeft < 4) {
				if(animateAtSpawn)
					flashFiber.Start(FlashAnim(-1));
			}
			else if(animateAtSpawn) {
				flashFiber.Start(FlashAnim(1));
			}
			
			UpdateTimeScale();
		}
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

	protected override void OnDespawned() {
		base.OnDespawned();
		flashFiber.Terminate();
	}

	public override IEnumerator PlayParticles () {
		yield return base.PlayParticles();
		foreach(var particles in GetComponentsInChildren<UnityEngine.ParticleSystem>()) {
			particles.Play();
		}
	}

	public override int GetPoints(HitCause cause) {
		return GameConstants.POINTS_FOR_BOMBS;
	}
	
	public override bool IsPartOfVictoryAnimation {
		get {
			return false;
		}	
	}

	void Update() {
		flashFiber.Step();
	}
	
	void UpdateTimeScale() {
		// Above 3 turns the speed is normal, and from 3 down to 1 it rises: 3 gives 1.7 and 1
		// gives 1.9. At 0 or below it is left as it was.
		if(turnsLeft > 3) {
			spine.timeScale = 1;
		}
		else if(turnsLeft > 0) {
			//decrease the time based on turns left.
			spine.timeScale = 1 + (1 - (turnsLeft/10f));
		}
	} 

	IEnumerator FlashAnim (int numTimes = -1) {
		// Registers a reset of the flash scale and alpha for when the fiber exits.
		yield return new Fibers.Fiber.OnExit(() => {
			flash.transform.localScale = Vector3.one;
			flash.Alpha = 0f;
		});
		while(numTimes != 0) {
			// Each pulse lasts 0.4 seconds per turn left, capped at 3 turns: 1.2 s at 3 or more
			// turns, 0.4 s at 1.
			var duration = Mathf.Min(TurnsLeft, 3) * 0.4f;
			yield return FiberAnimation.Animate(duration,
				t => {
					flash.transform.localScale = Vector3.one * (1 + t * 2);
					flash.Alpha = 1 - t;
				});
			if(numTimes > 0) numTimes--;
		}
	}
}
