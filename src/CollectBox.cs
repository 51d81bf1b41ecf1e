/*
 * Holds references for a collect box's UI, and the completed badge may be left unassigned.
 */
using VelviNia.Validation;
using UnityEngine;

public class CollectBox : MonoBehaviour
{
	public Piece larva;
	public UISprite counterBadge;
	public UILabel counterLabel;

	[OptionalSerializedField]
	public UISprite badgeCompleted;
}
