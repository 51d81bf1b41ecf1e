public class DropPieceTheaterScene : GameplayTheaterScene
{
	public override GoalType GoalType { get { return GoalType.CollectDropPieces; } }
	
	public override void Initialize()
	{
		// Assigned before base.Initialize runs, so the base sees Valvavan as Actor.
		Actor = Valvavan;
		base.Initialize();
	}

	protected override void OnClearedPiece(Piece piece, int remaining, PieceColor color = PieceColor.Unknown)
	{		
		if(piece.Type==PieceType.DropPiece) {
			// Nothing here turns chain animations back on after a drop piece clears.
			Valvavan.IsChainAnimationAllowed = false;
			Valvavan.PlayLasagna();
		}
	}
}
