using System.Collections.Generic;

/// <summary>
/// A reward made of several items, as the configs give it (for example a challenge's reward).
/// </summary>
public class ItemPackage
{
    public ItemPackage()
    {
        Items = new List<ItemAmount>();
    }

    [JsonSerializable("Items", typeof(ItemAmount))]
    public List<ItemAmount> Items { get; set; }
}
