/*
 * Maps string item ids, as carried by ItemAmount.ItemId, to sprites, display objects, analytics
 * names, subtypes and the managers that grant or count them. Ids are matched by exact string
 * comparison in switch statements, and ids not listed fall to a default: false, -1, "ERROR",
 * Unknown or None. GiveItems grants a list by calling GiveItem for each entry. Boosters go to
 * BoostManager, tickets to TournamentManager, lives to LivesManager and coins to
 * UserSettingsManager. Display objects come from InstantiateItem, which loads one prefab from
 * Resources and parents it before the public methods fill in its sprite and label.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VelviNia.Foundation;
using UnityEngine;

[SingletonAssetPath("Assets/[Database]/Resources/ItemDatabase.asset")]
public class ItemDatabase : SingletonAsset<ItemDatabase>
{
	/// <summary>
	/// Member names must match the itemSubtype strings stored in packs, because
	/// GetSpriteNameForSubtype compares against subtype.ToString().
	/// </summary>
	public enum ItemSubtype
	{
		Unknown,
		Coin,
		Star,
		Booster,
		Ticket,
		Life
	}

	[Serializable]
	public class Item
	{
		/// <summary>
		/// Compared with ItemAmount.ItemId by exact, case-sensitive equality.
		/// </summary>
		public string itemType;

		public string spriteName;
	}

	[Serializable]
	public class Pack
	{
		public string itemSubtype;

		public string spriteName;
	}

	/// <summary>
	/// The switch statements below repeat these values as literals, so changing a constant does not
	/// change them.
	/// </summary>
	public const string UNLIMITED_LIVES = "UnlimitedLives";

	public const string PIECE_PAINTER = "PiecePainter";

	public const string POWER_PIECES = "PowerPieces";

	public const string EXTRA_MOVES = "ExtraMoves";

	public const string COLOR_DESTROYER = "ColorDestroyer";

	public const string RADIUS_DESTROYER = "RadiusDestroyer";

	public const string TICKET_GOLD = "TicketGold";

	public const string TICKET_SILVER = "TicketSilver";

	public const string TICKET_BRONZE = "TicketBronze";

	public const string COIN = "Coin";

	public const string PACK_BOOSTERS = "Booster";

	public const string PACK_TICKETS = "Ticket";

	/// <summary>
	/// Same string as COIN: COIN is used as an item id, while this one is a pack subtype name
	/// matching ItemSubtype.Coin.
	/// </summary>
	public const string PACK_COINS = "Coin";

	public const string PACK_LIVES = "Life";

	public const string PACK_STARS = "Star";

	[SerializeField]
	public List<Item> items = new List<Item>();

	[SerializeField]
	public List<Pack> packs = new List<Pack>();

	/// <summary>
	/// Resources-relative path, joined with the platform directory separator.
	/// </summary>
	private string itemObjectPath => Path.Combine("ItemDatabase", "RewardItem");

	public string GetSpriteNameForItem(ItemAmount item)
	{
		// Linear scan returning the first match, so a duplicate itemType entry is never reached;
		// returns null when nothing matches.
		foreach (Item entry in items)
		{
			if (entry.itemType == item.ItemId)
			{
				return entry.spriteName;
			}
		}
		return null;
	}

	public string GetSpriteNameForSubtype(ItemSubtype subtype)
	{
		foreach (Pack pack in packs)
		{
			// A miss here yields an empty string, unlike GetSpriteNameForItem, which returns null.
			if (pack.itemSubtype.Equals(subtype.ToString()))
			{
				return pack.spriteName;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns false only for an unrecognised id, in which case no manager is changed. Amount is
	/// passed through unchanged; for UnlimitedLives it is the same value GetItemObject displays as
	/// seconds.
	/// </summary>
	private bool GiveItem(ItemAmount item, string causeTag)
	{
		BoostManager boostManager = ManagerRepository.Get<BoostManager>();
		TournamentManager tournamentManager = ManagerRepository.Get<TournamentManager>();
		switch (item.ItemId)
		{
		case "UnlimitedLives":
			ManagerRepository.Get<LivesManager>().SetInfiniteLives(item.Amount);
			return true;
		case "PiecePainter":
			boostManager.AddBooster(StartBoosterType.PiecePainter, item.Amount);
			return true;
		case "PowerPieces":
			boostManager.AddBooster(StartBoosterType.PowerPieces, item.Amount);
			return true;
		case "ExtraMoves":
			boostManager.AddBooster(StartBoosterType.ExtraMoves, item.Amount);
			return true;
		case "ColorDestroyer":
			boostManager.AddBooster(StartBoosterType.ColorDestroyer, item.Amount);
			return true;
		case "RadiusDestroyer":
			boostManager.AddBooster(StartBoosterType.RadiusDestroyer, item.Amount);
			return true;
		case "TicketGold":
			tournamentManager.AddTicketsToUser(TournamentRank.Gold, item.Amount);
			return true;
		case "TicketSilver":
			tournamentManager.AddTicketsToUser(TournamentRank.Silver, item.Amount);
			return true;
		case "TicketBronze":
			tournamentManager.AddTicketsToUser(TournamentRank.Bronze, item.Amount);
			return true;
		case "Coin":
			// Coins are the only grant that receives causeTag.
			ManagerRepository.Get<UserSettingsManager>().AddCoins(item.Amount, causeTag);
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Always instantiates the prefab, but fills it in only for known ids; any other id returns the
	/// object with its prefab defaults.
	/// </summary>
	public ItemDatabaseItem GetItemObject(ItemAmount item, Transform parent)
	{
		ItemDatabaseItem itemDatabaseItem = InstantiateItem(parent);
		if (item.ItemId != "UnlimitedLives")
		{
			if (item.ItemId == "PiecePainter" || item.ItemId == "PowerPieces" || item.ItemId == "ExtraMoves" || item.ItemId == "ColorDestroyer" || item.ItemId == "RadiusDestroyer" || item.ItemId == "TicketGold" || item.ItemId == "TicketSilver" || item.ItemId == "TicketBronze" || item.ItemId == "Coin")
			{
				itemDatabaseItem.infinitySprite.gameObject.SetActive(false);
				itemDatabaseItem.sprite.SpriteName = GetSpriteNameForItem(item);
				itemDatabaseItem.label.text = item.Amount.ToString();
			}
		}
		else
		{
			itemDatabaseItem.infinitySprite.gameObject.SetActive(true);
			itemDatabaseItem.sprite.SpriteName = GetSpriteNameForItem(item);
			// Amount is read as seconds, so 7200 becomes 2 hours and the label shows 2 followed by
			// the localised suffix; 5400 shows 1.5 in a culture that uses a dot.
			itemDatabaseItem.label.text = new TimeSpan(0, 0, item.Amount).TotalHours.ToString() + L.Get("h");
		}
		return itemDatabaseItem;
	}

	public ItemDatabaseItem GetItemObjectAsPack(ItemSubtype subtype, int amount, Transform parent)
	{
		ItemDatabaseItem itemDatabaseItem = InstantiateItem(parent);
		// Only the Booster subtype is filled in; any other subtype returns the bare instantiated
		// object.
		if (subtype == ItemSubtype.Booster)
		{
			itemDatabaseItem.infinitySprite.gameObject.SetActive(false);
			itemDatabaseItem.sprite.SpriteName = GetSpriteNameForSubtype(subtype);
			itemDatabaseItem.label.text = amount.ToString();
		}
		return itemDatabaseItem;
	}

	public string GetAnalyticsParameterForItem(ItemAmount item)
	{
		switch (item.ItemId)
		{
		case "UnlimitedLives":
			return "unlimitedLives";
		case "PiecePainter":
			return "boosterPiecePainter";
		case "PowerPieces":
			return "boosterPowerPieces";
		case "ExtraMoves":
			return "boosterExtraMoves";
		case "ColorDestroyer":
			return "boosterColorDestroyer";
		case "RadiusDestroyer":
			return "boosterRadiusDestroyer";
		case "TicketGold":
			return "ticketGold";
		case "TicketSilver":
			return "ticketSilver";
		case "TicketBronze":
			return "ticketBronze";
		case "Coin":
			return "coin";
		// Unknown ids yield the literal ERROR instead of throwing.
		default:
			return "ERROR";
		}
	}

	public ItemSubtype GetItemSubtype(ItemAmount item)
	{
		switch (item.ItemId)
		{
		case "Coin":
			return ItemSubtype.Coin;
		case "UnlimitedLives":
			return ItemSubtype.Life;
		case "PiecePainter":
		case "PowerPieces":
		case "ExtraMoves":
		case "ColorDestroyer":
		case "RadiusDestroyer":
			return ItemSubtype.Booster;
		case "TicketBronze":
		case "TicketSilver":
		case "TicketGold":
			return ItemSubtype.Ticket;
		default:
			return ItemSubtype.Unknown;
		}
	}

	public int GetNumberOfItem(ItemAmount item)
	{
		return GetNumberOfItem(item.ItemId);
	}

	/// <summary>
	/// UnlimitedLives returns the remaining infinite-lives time, not a count; -1 marks an unknown
	/// id, so it stays distinct from a real zero.
	/// </summary>
	public int GetNumberOfItem(string item)
	{
		BoostManager boostManager = ManagerRepository.Get<BoostManager>();
		TournamentManager tournamentManager = ManagerRepository.Get<TournamentManager>();
		switch (item)
		{
		case "UnlimitedLives":
			return ManagerRepository.Get<LivesManager>().GetTimeLeftForInfiniteLives();
		case "PiecePainter":
			return boostManager.GetNumberOfBoosters(StartBoosterType.PiecePainter);
		case "PowerPieces":
			return boostManager.GetNumberOfBoosters(StartBoosterType.PowerPieces);
		case "ExtraMoves":
			return boostManager.GetNumberOfBoosters(StartBoosterType.ExtraMoves);
		case "ColorDestroyer":
			return boostManager.GetNumberOfBoosters(StartBoosterType.ColorDestroyer);
		case "RadiusDestroyer":
			return boostManager.GetNumberOfBoosters(StartBoosterType.RadiusDestroyer);
		case "TicketGold":
			return tournamentManager.GoldTickets;
		case "TicketSilver":
			return tournamentManager.SilverTickets;
		case "TicketBronze":
			return tournamentManager.BronzeTickets;
		case "Coin":
			return ManagerRepository.Get<UserSettingsManager>().GetCoins();
		default:
			return -1;
		}
	}

	public int GetAmountOfType(List<ItemAmount> itemsAmount, string type)
	{
		// Returns 0 for a null list or an empty type.
		if (itemsAmount == null || string.IsNullOrEmpty(type))
		{
			return 0;
		}
		int total = 0;
		for (int i = 0; i < itemsAmount.Count; i++)
		{
			ItemAmount itemAmount = itemsAmount[i];
			// Sums every matching entry, so Coin 50 and Coin 25 give 75.
			if (itemAmount.ItemId == type)
			{
				total += itemAmount.Amount;
			}
		}
		return total;
	}

	public List<string> GetBoostersTypeList(List<ItemAmount> rewardItems)
	{
		List<string> boosterTypes = new List<string>();
		if (rewardItems == null)
		{
			return boosterTypes;
		}
		for (int i = 0; i < rewardItems.Count; i++)
		{
			ItemAmount itemAmount = rewardItems[i];
			// Keeps list order and duplicates, so two PiecePainter entries add PiecePainter twice.
			if (itemAmount.ItemId == "PiecePainter" || itemAmount.ItemId == "PowerPieces" || itemAmount.ItemId == "ExtraMoves" || itemAmount.ItemId == "ColorDestroyer" || itemAmount.ItemId == "RadiusDestroyer")
			{
				boosterTypes.Add(itemAmount.ItemId);
			}
		}
		return boosterTypes;
	}

	public Dictionary<TournamentRank, int> GetTournamentTicketsPackage(List<ItemAmount> rewardItems)
	{
		Dictionary<TournamentRank, int> ticketsByRank = new Dictionary<TournamentRank, int>();
		if (rewardItems == null)
		{
			return ticketsByRank;
		}
		for (int i = 0; i < rewardItems.Count; i++)
		{
			ItemAmount itemAmount = rewardItems[i];
			TournamentRank tournamentRank = ConvertItemIdToTournamentRank(itemAmount.ItemId);
			if (tournamentRank != TournamentRank.None)
			{
				// Add throws ArgumentException if two entries share a ticket rank; otherwise each
				// rank maps to its entry's Amount.
				ticketsByRank.Add(tournamentRank, itemAmount.Amount);
			}
		}
		return ticketsByRank;
	}

	private TournamentRank ConvertItemIdToTournamentRank(string tournamentTicketItemId)
	{
		switch (tournamentTicketItemId)
		{
		case "TicketGold":
			return TournamentRank.Gold;
		case "TicketSilver":
			return TournamentRank.Silver;
		case "TicketBronze":
			return TournamentRank.Bronze;
		default:
			return TournamentRank.None;
		}
	}

	/// <summary>
	/// Keeps going after a failed item, so every recognised item is still granted; the result is
	/// false if any id was unrecognised.
	/// </summary>
	public bool GiveItems(List<ItemAmount> items, string causeTag = null)
	{
		bool result = true;
		foreach (ItemAmount item in items)
		{
			if (!GiveItem(item, causeTag))
			{
				result = false;
			}
		}
		return result;
	}

	private ItemDatabaseItem InstantiateItem(Transform parent)
	{
		UnityEngine.Object prefab = Resources.Load(itemObjectPath);
		GameObject itemObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
		// Assigning parent keeps the world position, so the local position is set afterwards to
		// put the object at the parent's origin, offset by -1 on z.
		itemObject.transform.parent = parent;
		// Copies the parent's layer to the whole hierarchy of the new object.
		itemObject.SetLayerRecursively(parent.gameObject.layer);
		itemObject.transform.localPosition = new Vector3(0f, 0f, -1f);
		// Returns null if the prefab has no ItemDatabaseItem component.
		return itemObject.GetComponent<ItemDatabaseItem>();
	}
}
