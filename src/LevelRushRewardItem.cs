/*
 * Holds a label and two sprite references and has no behaviour.
 */
using UnityEngine;

public class LevelRushRewardItem : MonoBehaviour
{
    public UILabel label;
    public UISprite infinitySprite;
    public UISprite sprite;
}
