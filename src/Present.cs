/*
 * A piece type with no behaviour beyond the inherited Piece.
 */
using UnityEngine;

public class Present : Piece {
}
