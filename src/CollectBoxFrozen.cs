/*
 * Shows the remaining amount on a badge while it is positive. At zero or below it hides the
 * counter and shows the check mark instead.
 */
using UnityEngine;

public class CollectBoxFrozen : MonoBehaviour
{
	public Piece larva;
	public UISprite counterBadge;
	public UILabel counterLabel;
	public UISprite checkMark;
	public int amount;

	public void UpdateUI()
	{
		checkMark.gameObject.SetActive(amount <= 0);
		counterLabel.text = amount.ToString();
		counterLabel.gameObject.SetActive(amount > 0);
		counterBadge.gameObject.SetActive(amount > 0);
	}
}
