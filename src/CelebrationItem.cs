using UnityEngine;

/// <summary>
/// Base view for one reward on the celebration screen. Subclasses change how the amount reads
/// through SetItemAmount and take extra data through Init(object[]).
/// </summary>
public class CelebrationItem : MonoBehaviour
{
    public GameObject icon;

    [SerializeField]
    [VelviNia.Validation.OptionalSerializedField]
    protected SkeletonAnimation character;

    [SerializeField]
    [VelviNia.Validation.OptionalSerializedField]
    protected Transform animationPivot;

    [SerializeField]
    [VelviNia.Validation.OptionalSerializedField]
    protected UILabel itemAmount;

    private int amount;

    public string RewardName { get; private set; }

    public int Amount
    {
        get { return amount; }
        set
        {
            amount = value;
            // Setting Amount always refreshes the label, so the Init that takes a reward name also
            // updates what is shown.
            SetItemAmount(amount);
        }
    }

    public SkeletonAnimation Character { get { return character; } }

    public Transform AnimationPivot { get { return animationPivot; } }

    #region MONOBEHAVIOUR

    private void Awake()
    {
        // The character stays hidden until SetCharacterActive is called.
        if (character != null)
            character.gameObject.SetActive(false);
        
        if(itemAmount != null)
		{
			// The label starts empty so nothing shows before an amount is set.
			itemAmount.text = string.Empty;
			itemAmount.transform.localPosition = new Vector3(itemAmount.transform.localPosition.x, itemAmount.transform.localPosition.y, -0.01f);
		}
    }
    #endregion

    public void Init(int itemAmount, string rewardName)
    {
        Amount = itemAmount;
        RewardName = rewardName;
    }

    public void SetCharacterActive()
    {
        if (character != null)
            character.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// This function is called for each item when it is created. Parameter is an array of objects that is passed from outside, some of these objects can be set as casted types.
    /// </summary>
    public virtual void Init(object[] parameters) {}

    /// <summary>
    /// This function is called when setting the new amount for the item. The amount label is only shown for amounts higher than 1.
    /// </summary>
    /// <param name="amount">This amount.</param>
    protected virtual void SetItemAmount(int amount)
    {
        if (itemAmount != null)
        {
            // An amount of 1 or less hides the label, but its text is still rewritten.
            itemAmount.gameObject.SetActive(amount > 1);
            itemAmount.text = "x " + amount;
        }
    }
}
