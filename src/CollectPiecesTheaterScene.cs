/*
 * Shows colour-goal progress in the gameplay theater. Cleared normal pieces of tracked colours are
 * queued during a turn, and when the chain is dragged the actor reacts and each queued piece flies
 * into a basket, which wobbles when it lands. Start must run first to fill lastValues and capture
 * the basket's resting transform, which the wobble later restores. Completing the level stops all
 * flights and closes the basket.
 */
using Fibers;
using System.Collections;
using System.Collections.Generic;
using VelviNia.Foundation;
using UnityEngine;

public class CollectPiecesTheaterScene : GameplayTheaterScene
{
	[SerializeField] private Transform basketPivot;
	[SerializeField] private UISprite basketOpen;
	[SerializeField] private UISprite basketFront;
	[SerializeField] private UISprite basketClosed;
	[SerializeField] private Transform collectedPieceStartPivot;
	[SerializeField] private Transform collectedPieceTargetPivot;

	public override GoalType GoalType { get { return GoalType.CollectPieces; } }
	
	private enum TargetAnimation
	{
		Chain,
		Pieces
	}
	
	private TargetAnimation turnAnimation = TargetAnimation.Chain;
	private List<PieceColor> piecesCollectedInTurn = new List<PieceColor>();
	private Dictionary<PieceColor,int> lastValues = new Dictionary<PieceColor, int>();
	private readonly Fiber collectedPiecesFiber = new Fiber();
	private readonly Fiber basketFiber = new Fiber();
	
	void Start()
	{
		Level level = GameplayTheater.Instance.Level;

		// Colours with an amount of 0 or less are not tracked. The key comes from the session by
		// loop index i, while the amount is read by the colour value; Dictionary.Add throws if two
		// indices give the same colour.
		for (int i = 0; i < level.enabledColours.Count; i++)
		{
			PieceColor enabledColour = (PieceColor)level.enabledColours[i];
			int amount = level.amountPerColor[(int)enabledColour];
			if (amount<=0) {
				continue;
			}
			PieceColor color = ManagerRepository.Get<LevelSession>().GetPieceColor(i);
			lastValues.Add(color,amount);
		}
		piecesCollectedInTurn = new List<PieceColor>();
		basketOriginalScale = basketPivot.localScale;
		basketOriginalPosition = basketPivot.localPosition;
		basketClosed.gameObject.SetActive(false);
	}

	protected override void OnClearedPiece(Piece piece, int remaining, PieceColor color = PieceColor.Unknown)
	{		
		if(color==PieceColor.Unknown || piece.Type!=PieceType.Normal) {
			return;
		}
		// A colour already down to 0 is ignored, but the clear that brings it to 0 is still queued
		// and animated.
		if (!lastValues.ContainsKey(color) || lastValues[color]==0) {
			return;
		}
		lastValues[color] = remaining;
		piecesCollectedInTurn.Add(color);
		// Any queued piece in this turn switches the turn's reaction from the chain clip to the
		// collected clip.
		turnAnimation = TargetAnimation.Pieces;
	}
	
	protected override void OnDraggedChain(int piecesOnChain)
	{
		switch (turnAnimation) {
			case TargetAnimation.Chain:
				Actor.PlayDraggedChain(piecesOnChain);
				break;
			case TargetAnimation.Pieces:
				Actor.PlayCollectedPiece();
				Valvavan.PlayCollectedPiece();
				break;
		}
		// Resets the choice for the next turn after it has been used.
		turnAnimation = TargetAnimation.Chain;
		SpawnCollectedPiecesInTurn();
	}

	private void SpawnCollectedPiecesInTurn()
	{
		var coroutines = new List<IEnumerator>();
		for (int i = 0; i < piecesCollectedInTurn.Count; i++) {
			// Flights are staggered by index: the fourth piece (index 3) waits 0.3 seconds.
			coroutines.Add( SpawnCollectedPiece(piecesCollectedInTurn[i], i * 0.1f));
		}
		if (coroutines.Count > 0) {
			// A previous batch is cut off only when a new batch has pieces to fly.
			collectedPiecesFiber.Terminate();
			collectedPiecesFiber.Start(FiberHelper.RunParallel(coroutines));
		}
		piecesCollectedInTurn.Clear();
	}

	private IEnumerator SpawnCollectedPiece(PieceColor color, float delay)
	{
		yield return FiberHelper.Wait(delay);
		var spawned = EffectManager.Instance.SpawnCollectedPiece(collectedPieceStartPivot.position, gameObject.layer, color, collectedPieceTargetPivot.position);
		yield return spawned.WaitUntilFinished();
		
		// Each landing restarts the wobble rather than stacking a second one on the same basket.
		basketFiber.Terminate();
		basketFiber.Start(AnimateBasket());
	}
	
	private Vector3 basketOriginalScale;
	private Vector3 basketOriginalPosition;
	
	private IEnumerator AnimateBasket()
	{
		// Registered as the fiber's exit action: it puts back the scale and x/y position captured
		// in Start, keeping the current z, so a wobble cut short does not leave the basket
		// squashed.
		yield return new Fiber.OnExit(()=>{
																		basketPivot.localScale = basketOriginalScale;
																		basketPivot.localPosition = new Vector3(basketOriginalPosition.x,basketOriginalPosition.y,basketPivot.localPosition.z);
		});
		var pos = basketPivot.localPosition;
		// LerpNoClamp lets curve values above 1 overshoot. At t = 0.5 the scale is (1.2, 0.85,
		// 0.9935) and the basket sits 5 units below where it started.
		yield return FiberAnimation.Animate(0, Database.Pieces.dropEndWobble, t => {
			basketPivot.localScale = FiberAnimation.LerpNoClamp(Vector3.one, new Vector3(1.4f, 0.7f, 0.987f), t);
			basketPivot.localPosition = FiberAnimation.LerpNoClamp(pos, (pos + Vector3.down * 10), t);
		},false);
	}
	
	protected override void OnLevelCompleted()
	{
		// Stops pending flights and any wobble before the closed sprite replaces the open one.
		collectedPiecesFiber.Terminate();
		basketFiber.Terminate();
		basketFiber.Start(CloseBasket());
	}
	
	protected IEnumerator CloseBasket()
	{
		basketOpen.gameObject.SetActive(false);
		basketClosed.gameObject.SetActive(true);
		yield return AnimateBasket();
	}
}
