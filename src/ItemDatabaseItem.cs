using UnityEngine;

/// <summary>
/// The reward item prefab (Resources/ItemDatabase/RewardItem) that ItemDatabase fills: the item's
/// sprite, its amount, and the infinity mark for unlimited lives.
/// </summary>
public class ItemDatabaseItem : MonoBehaviour
{
    public UISprite sprite;

    public UISprite infinitySprite;

    public UILabel label;
}
