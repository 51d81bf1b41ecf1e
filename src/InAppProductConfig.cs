/// <summary>
/// One entry of the server config's InAppProducts list (a store product the game sells). No game
/// file reads an entry's values; the shop works from ShopItem.
/// </summary>
public class InAppProductConfig
{
}
