using System.Collections;
using UnityEngine;

/// <summary>
/// A piece created off the board that flies onto its cell when attached (GameBoard.AttachBees).
/// </summary>
public interface IFlyIn
{
	IEnumerator AnimateFlyin(Vector3 pos);
}
