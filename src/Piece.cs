/*
 * Base class for board pieces. It holds colour, selection, type and a drop route, and it drives
 * sprite or Spine visuals from them. Setting PieceColor or Selected calls UpdateSprites, which
 * picks the per-colour sprite or Spine object and starts select or unselect animations on
 * animFiber. The board adds timed legs with AddTravel, and AnimateDropTravel then replays them
 * iteration by iteration with an accelerating move and a landing wobble. Virtual hooks (Hit,
 * PreMove, chain callbacks, removal rules) let subclasses add game-loop behaviour; the defaults do
 * nothing or allow the action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using System;
using VelviNia.Foundation;
using VelviNia.Validation;

public class Piece : MonoBehaviour
{
	public int layers;
	protected bool selected = false;
	PieceColor pieceColor;
	public Direction direction;
	[OptionalSerializedField] public UISprite sprite;
	[OptionalSerializedField] public SkeletonAnimation spine; 

	[SerializeField] bool idleLoop = true;

	public List<string> normalSpritePerColor = new List<string>();
	public List<string> selectedSpritePerColor = new List<string>();

	public List<SkeletonAnimation> spineAnimPerColor = new List<SkeletonAnimation>();

	bool animateSpawn = false;
	[NonSerialized] public GameBoard gameBoard;
	[NonSerialized] public bool hasBeenDropped = false;

	[NonSerialized] public List<TravelPos> travelRoute = new List<TravelPos>();
	[NonSerialized] public Dictionary<Transform, Vector3> childrenSize = new Dictionary<Transform, Vector3>();

	protected bool animateAtSpawn = false;
	protected Fibers.Fiber animFiber = new Fibers.Fiber ();
	/// <summary>
	/// Keeps the idleLoop roll to the first spawn of this object; later spawns of the same instance
	/// keep the result.
	/// </summary>
	bool firstInstance = true;

	protected Fiber randomAnimationFiber = new Fiber ();
	protected bool interactible = true;
	/// <summary>
	/// Target scale of the select animation; z stays close to 1.
	/// </summary>
	protected readonly Vector3 SIZE_WHEN_SELECTED = new Vector3 (1.25f, 1.25f, 0.987f);

	public struct TravelPos
	{
		/// <summary>
		/// The drop iteration on which this leg starts; AnimateDropTravel compares it with its own
		/// iteration counter.
		/// </summary>
		public int time;
		public Vector3 pos;
	}
	protected virtual void OnSpawned ()
	{
		// Only plain Piece instances roll the chance, set by
		// PiecesDatabase.AnimatedPiecesPercentage, that their idle animation loops.
		if (GetType () == typeof(Piece) && firstInstance) {
			idleLoop = UnityEngine.Random.value < PiecesDatabase.AnimatedPiecesPercentage;
			firstInstance = false;
		}

		// While the level session is Initiating, pieces spawn non-interactible, so UpdateSprites
		// starts no select or unselect animation for them.
		if (ManagerRepository.Get<LevelSession> ().State == LevelSession.SessionState.Initiating) {
			this.interactible = false;
		} else {
			this.interactible = true;
			animateAtSpawn = true;
		}

		// Setting the field to true and then the property to false gets past the setter's equality
		// check, so UpdateSprites always runs on spawn.
		selected = true;
		Selected = false;
		// Scale zero hides the piece until a spawn or drop animation grows it.
		transform.localScale = Vector3.zero;
		travelRoute.Clear();
	}

	protected virtual void OnDespawned ()
	{
		interactible = false;
		animateAtSpawn = false;
		animFiber.Terminate ();
		randomAnimationFiber.Terminate ();
	}

	protected virtual void OnDestroy()
	{
		animFiber.Terminate ();
		randomAnimationFiber.Terminate ();
	}

	public void HideDuringBoardBuildup()
	{
		transform.localScale = Vector3.zero;
		this.interactible = false;
		foreach(ParticleSystem ps in GetComponentsInChildren<ParticleSystem> ()) {
			ps.Stop ();
		}
	}

	public void HideChildren() {
		this.animateAtSpawn = false;
		this.interactible = false;
		foreach(Renderer r in GetComponentsInChildren<Renderer> (true)) {
			r.enabled = false;
		}
	}

	public void ShowChildren() {
		this.animateAtSpawn = true;
		this.interactible = true;
		foreach(Renderer r in GetComponentsInChildren<Renderer> (true)) {
			r.enabled = true;
		}
	}

	public virtual PieceColor PieceColor
	{
		get
		{
			return pieceColor;
		}
		set
		{
			pieceColor = value;
			UpdateSprites();
		}
	}

	public virtual bool Selected 
	{
		get 
		{
			return selected;
		}

		set 
		{
			if (selected != value)
			{
				selected = value;
				UpdateSprites();
			}
		}
	}
	public virtual void DoActionOnPressed()
	{
	}

    public PieceType Type { get; set; }

	public void AddTravel(int time, Vector3 pos, bool inFront = false)
	{
		TravelPos newPos = new TravelPos () {
			time = time,
			pos = pos + Vector3.back
		};
		// A leg inserted in front also flags the spawn animation, which AnimateDropTravel plays
		// together with that first move.
		if (inFront) {
			// Drop-in in own turn (by evolves or shuffle)
			travelRoute.Insert (0, newPos);
			animateSpawn = true;
		} else {
			travelRoute.Add (newPos);
		}

	}


	
	protected SkeletonAnimation Spine
	{
		get {
			// The integer value of pieceColor selects the matching Spine object and caches it in
			// spine. If the list is too short, the previously assigned spine is returned.
			if ((int)pieceColor < this.spineAnimPerColor.Count) {
				spine = this.spineAnimPerColor [(int)pieceColor];
			} 
			return spine;
		}
	}
	
	public void PlaySpineAnimation(string animationName)
	{
		this.Spine.PlayAnimation (0, animationName, true);
	}
	
	private string SelectedSprite
	{
		get
		{
			// Returns null when the colour has no entry; SetSprite then leaves the sprite
			// unchanged.
			if((int)pieceColor < selectedSpritePerColor.Count)
			{
				return selectedSpritePerColor[(int)pieceColor];
			}
			return null;
		}
	}
	private string NormalSprite
	{
		get
		{
			if((int)pieceColor < normalSpritePerColor.Count)
			{
				return normalSpritePerColor[(int)pieceColor];
			}
			return null;
		}
	}
	
	public virtual void PlayRandomExpression()
	{ 
		// Skipped while selected, after a win, or without a "random" animation. Afterwards idle is
		// queued, looping only if idleLoop was rolled true.
		if (this.selected || this.Spine == null || gameBoard.AfterWin || ! this.Spine.HasAnimation( "random"))
			return;
		
		this.Spine.PlayAnimation (0, "random", false);
		this.Spine.AddAnimationInQueue (0, "idle", idleLoop);
	}
	
	public void PlaySelectedExpression()
	{
		if (this.Spine == null || !this.Spine.HasAnimation( "selected"))
			return;

		if (sprite != null) {
			sprite.gameObject.SetActive(false);
		}
		this.Spine.gameObject.SetActive (true);
		
		this.Spine.PlayAnimation (0, "selected", true);
		// Brings the piece forward to z -10 while selected; the idle branch in UpdateSprites puts
		// it back to z 0.
		transform.localPosition = new Vector3 (transform.localPosition.x, transform.localPosition.y, -10f);
	}
	
	public void PlayWinExpression(bool fromStart = true)
	{		
		if (this.Spine == null || !this.Spine.HasAnimation( "win"))
			return;

		if (sprite != null) {
			sprite.gameObject.SetActive(false);
		}
		this.Spine.gameObject.SetActive (true);
		
		// Stops random animations so they can't override the win animation.
		randomAnimationFiber.Terminate ();
		if(fromStart)
			this.Spine.SetToSetupPose();
		
		this.Spine.PlayAnimation (0, "win", false);
	}
	
	protected virtual void ClearSpineTrack()
	{
		if (this.Spine != null && this.Spine.state != null) {
			// Only track 1 is cleared; the base track 0 keeps playing.
			this.Spine.state.ClearTrack (1);
		}
	}

	protected virtual void UpdateSprites ()
	{
		if (selected) {
			ClearSpineTrack ();
			SetSprite (SelectedSprite);
			// The select animation runs only for interactible pieces that can currently be
			// dragged.
			if (this.interactible && IsDraggable) {
				animFiber.Start (AnimateSelected ());
			}

		} else {
			SetSprite (NormalSprite);
			if (interactible) {
				animFiber.Start (AnimateUnSelected ());
			}
		}

		// Every per-colour Spine object is turned off first, and then only this.Spine is
		// re-enabled, so only the current colour's skeleton is visible.
		foreach (SkeletonAnimation spineAnim in spineAnimPerColor) {
			if (spineAnim != null) {
				spineAnim.gameObject.SetActive (false);
			}
		}

		if (this.Spine != null) {
			if (sprite != null) {
				sprite.gameObject.SetActive(false);
			}
			this.Spine.gameObject.SetActive(true);
			
			if (selected && this.Spine.HasAnimation( "selected")) {
				PlaySelectedExpression ();
			}

			else if (this.Spine.state != null)
			{
				if(this.Spine.HasAnimation( "idle") && this.Spine.AnimationName != "idle")
					this.Spine.PlayAnimation(0, "idle", idleLoop);
				transform.localPosition = new  Vector3 (transform.localPosition.x, transform.localPosition.y, 0f);
			}
		} else if (sprite != null) {
			sprite.gameObject.SetActive(true);
		}
	}

	protected virtual void SetSprite (string spriteName)
	{
		if (sprite == null || string.IsNullOrEmpty (spriteName))
			return;

		sprite.SpriteName = spriteName;		
	}



	protected virtual IEnumerator AnimateSelected () 
	{
		var snd = Database.Sounds.foodSelect.Play();
		if(snd != null)
			snd.pitch = Database.Sounds.LarvaPitchBase + GameBoard.GetDragChainCount () * Database.Sounds.LarvaPitchInterval;

		yield return transform.ScaleTransform (Vector3.one, this.SIZE_WHEN_SELECTED, Database.Pieces.selectAnimCurve, 0f);

		if (this.Spine != null && this.Spine.HasAnimation( "selected")) {
			randomAnimationFiber.Terminate();
			global::Spine.TrackEntry entry = this.Spine.PlayAnimation(0, "selected", true);
			entry.Time = UnityEngine.Random.value;
		}
	}

	protected virtual IEnumerator AnimateUnSelected () 
	{
		if(GameBoard.GetDragChainCount () > 0)
		{
			var snd = Database.Sounds.foodSelect.Play();
			if(snd != null)
				snd.pitch = Database.Sounds.LarvaPitchBase + GameBoard.GetDragChainCount () * Database.Sounds.LarvaPitchInterval;
		}

		yield return transform.ScaleTransform (Vector3.one, this.SIZE_WHEN_SELECTED, Database.Pieces.unselectAnimCurve, 0f);

		// A random 0 to 2 second delay staggers the return to idle across pieces.
		yield return FiberHelper.Wait (UnityEngine.Random.value * 2.0f);
		
		// The piece returns to idle and starts its random-animation routine only if it is still
		// showing "selected".
		if (this.Spine != null && this.Spine.state.GetCurrent(0) != null && this.Spine.state.GetCurrent (0).Animation.name == "selected"){
			randomAnimationFiber.Start(PlayRandomAnimationCr());
			this.Spine.PlayAnimation(0, "idle", true);
		}
	}
	
	protected virtual IEnumerator PlayRandomAnimationCr()
	{
		yield break;
	}

	protected virtual void PrepareAnimateSpawning() {
		transform.localScale = Vector3.zero;
	}

	protected virtual IEnumerator AnimateSpawning()
	{
		yield return transform.ScaleTransform (Vector3.zero, Vector3.one, null, 0.2f);
	}

    public virtual IEnumerator PlayParticles() {
        this.interactible = true;
        animateAtSpawn = true;
        yield break;
    }

	public IEnumerator AnimateDropTravel()
	{
		animFiber.Terminate();
		// leg indexes travelRoute and iteration counts 0.1 s ticks; a leg starts when its time
		// equals iteration. For legs at times 0 and 2: iteration 0 moves leg 0, iteration 1 waits,
		// and iteration 2 moves leg 1. Leg times are therefore expected in ascending order.
		int leg = 0;
		int iteration = 0;
		if(animateSpawn)
		{
			PrepareAnimateSpawning();
		}
		MoveTowardsState moveState = new MoveTowardsState ();
		moveState.acc = 50f;
		moveState.maxSpeed = 40f;
		OnStartDropTravel ();

		while(leg < travelRoute.Count)
		{
			TravelPos tr = travelRoute[leg];
			if(tr.time == iteration) {
				bool doSpawnAnimation = false;
				if(animateSpawn) {
					// The spawn animation waits 0.2 s and then scales up in parallel with the
					// first move.
					yield return FiberHelper.Wait(0.2f);
					animateSpawn = false;
					doSpawnAnimation = true;
				}
				moveState.t = 0f;
				// z is fixed at 2 during travel, whatever the source and destination z are.
				moveState.src = new Vector3(transform.localPosition.x, transform.localPosition.y, 2f);
				moveState.dest = new Vector3(tr.pos.x, tr.pos.y, 2f);
				if (doSpawnAnimation) {
					yield return FiberHelper.RunParallel(AnimateSpawning(), MoveTowards(moveState));
				} else {
					yield return MoveTowards(moveState);
				}
				leg++;
			} else {
				yield return FiberHelper.Wait(0.1f);
			}
			iteration++;
		}

		Vector3 pos = transform.localPosition;

		var snd = Database.Sounds.landAfterDrop.Play();
		if(snd != null)
		{
			// The landing pitch falls with height: y 650 gives t 0 and pitch 2.5, y 100 gives t
			// 0.5 and pitch 1.5, and y -450 or lower gives 0.5, because Lerp clamps t.
			float t = (650 - pos.y)/1100;
			snd.pitch = Mathf.Lerp(2.5f, 0.5f, t);
		}
		OnFinishDropTravel ();

		// Squashes to 1.4 x 0.7 and dips 10 units. LerpNoClamp lets the dropEndWobble curve
		// overshoot past those values.
		yield return FiberAnimation.Animate(0, Database.Pieces.dropEndWobble , (t =>
		{
		transform.localScale = FiberAnimation.LerpNoClamp(Vector3.one, new Vector3(1.4f, 0.7f, 0.987f), t);
			transform.localPosition = FiberAnimation.LerpNoClamp(pos, pos + Vector3.down*10, t);
		})
		);
		Selected = false;
	}
	private class MoveTowardsState
	{
		public Vector3 src;
		public Vector3 dest;
		public float t;
		public float speed;
		public float maxSpeed;
		public float acc;
	}

	IEnumerator MoveTowards(MoveTowardsState state)
	{
		// speed is not reset between legs, so a later leg starts at the previous leg's speed. It
		// grows by acc (50 per second) up to maxSpeed (40), measured in route fraction per second.
		// t can pass 1, but Lerp clamps it, so the piece ends exactly at dest.
		while (state.t < 1f) {
			state.t += state.speed * Time.deltaTime;
			state.speed = Mathf.Min(state.speed + state.acc * Time.deltaTime, state.maxSpeed);
			transform.localPosition = Vector3.Lerp(state.src, state.dest, state.t);
			yield return null;
		}
	}

	protected virtual void OnStartDropTravel() {
	}
	protected virtual void OnFinishDropTravel() {
	}

	public bool DidTravelThisIteration(int dropIteration)
	{
			if (travelRoute.Count == 0) {
				return false;
			}
			// True if the route's last leg starts at or after the given iteration, meaning the
			// piece still moves then.
			return travelRoute[travelRoute.Count - 1].time >= dropIteration;
	}

	public virtual IEnumerator AnimateRemoval()
	{
		SingletonAsset<EffectManager>.Instance.SpawnBlast(transform.position + UnityEngine.Vector3.back*5, gameObject.layer, pieceColor, Type);
		yield return transform.ScaleTransform(Vector3.one, Vector3.zero, null, 0.1f);
	}

	public virtual void AnimateHitState()
	{
	}

	public virtual void UpdateFromCellInfo(Level.CellInfo cellInfo)
	{
	}

	public virtual bool CanBeRemoved(HitCause cause)
	{
		if (Removable == false) {
			return false;
		}
		// On a trapped cell, removal needs splash damage while a slug is on the piece. Elsewhere,
		// splash damage never removes the piece and any other cause does.
		Hex cell = gameBoard.FindCellWithPiece(this);
		if (cell.Trapped) {
			return (cause == HitCause.SplashDamage) && gameBoard.IsSlugAtPiece(this);
		} 
		return !(cause == HitCause.SplashDamage);
	}

	public virtual bool CanBeHit(HitCause cause)
	{
		Hex cell = gameBoard.FindCellWithPiece(this);
		// Trapped cells accept only splash damage while a slug is on the piece; untrapped pieces
		// can always be hit.
		if (cell.Trapped) {
			return (cause == HitCause.SplashDamage) && gameBoard.IsSlugAtPiece(this);
		}
		return true;
	}

	public virtual bool IsDraggable
	{
		get { return (gameBoard.IsSlugAtPiece(this) == false); }
	}

	public virtual bool IsShuffleable
	{
		get { return true; }
	}

	public virtual bool CanBeMovedToChainEnd
	{
		get { return false; }
	}

	public virtual bool CompatibleWithColor(PieceColor otherColor)
	{
		return (otherColor == this.pieceColor);
	}

	public virtual int GetPoints (HitCause cause)
	{
		return 0;
	}

	public virtual bool HasGravity
	{
		get { return true; }
	}

	public virtual void OnAddedToChain(List<Hex> chain)
	{
		Selected = true;
	}

	public virtual void OnRemovedFromChain()
	{
		Selected = false;
	}

	public virtual void PreMove()
	{
	}

	public virtual void Cascade(Hex atCell, HitInfo info)
	{
	}

	public virtual void Hit(Hex atCell, HitInfo info)
	{
	}
	
	public virtual bool IsPartOfVictoryAnimation
	{
		get
		{
			return true;
		}
	}

	public virtual void PreviewHitState()
	{
	}

	public virtual void ResetHitState()
	{
	}

	public virtual void ApplyHitState()
	{
	}
	
	public virtual bool Removable{ get { return true; } }
}
