/// <summary>
/// An amount of one game item, named by its ItemDatabase id ("Coin", "UnlimitedLives" (seconds),
/// "PiecePainter", "TicketGold", ...). Reward lists in the configs are lists of these.
/// </summary>
public class ItemAmount
{
    public ItemAmount()
    {
        ItemId = string.Empty;
    }

    [JsonSerializable("ItemId", null)]
    public string ItemId { get; set; }

    [JsonSerializable("Amount", null)]
    public int Amount { get; set; }
}
