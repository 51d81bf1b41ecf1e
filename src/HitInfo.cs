using System.Collections.Generic;

/// <summary>
/// One hit on a cell, passed by value so pieces can change a copy and pass it on. cascadingPieces
/// on a chain cell lists the special pieces that fire from that cell.
/// </summary>
public struct HitInfo
{
	public HitCause cause;
	public int timing;
	public bool preview;
	public bool afterMath;

	public PieceColor dragChainColor;
	public int dragChainIndex;
	public int dragChainLength;
	public int dragChainTrappedLength;
	public int powerPiecesInChain;
	public List<Piece> cascadingPieces;

	public int powerbeeMultiplier;
	public Direction? cascadeDirection;
	public PieceColor lastCascadingColor;
}
