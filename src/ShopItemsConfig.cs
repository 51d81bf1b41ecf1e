using System.Collections.Generic;

/// <summary>
/// The shop's items from the server config (the ShopItems list), in the order the shop lists them.
/// </summary>
[Synetro.ConfigProvider("ShopItemsConfig")]
public class ShopItemsConfig
{
    public ShopItemsConfig()
    {
        ShopItems = new List<ShopItem>();
    }

    [JsonSerializable("ShopItems", typeof(ShopItem))]
    public List<ShopItem> ShopItems { get; set; }
}
