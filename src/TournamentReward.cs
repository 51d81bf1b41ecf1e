using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// One reward icon with its amount, e.g. in the challenge chest. The key is an item id such as
/// "PiecePainter" or "TicketGold".
/// </summary>
public class TournamentReward : MonoBehaviour
{
	public UISprite icon;
	public UILabel amountLabel;

	public void Init(string itemId, int amount)
	{
		ItemDatabase.Item item = SingletonAsset<ItemDatabase>.Instance.items.Find(i => i.itemType == itemId);
		icon.SpriteName = item != null ? item.spriteName : itemId;
		amountLabel.text = amount.ToString();
	}
}
