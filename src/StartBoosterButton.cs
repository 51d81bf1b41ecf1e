/*
 * Runs one start-booster button. Initialize decides whether the booster is unlocked from the main
 * level's human-facing number, the booster's unlock level and the blocked or disabled flags, then
 * sets the icon and the active or inactive pivots. UpdateUI reads the booster count from
 * BoostManager to choose between the amount badge and the plus badge. UpdateUI reads BoosterId,
 * which Initialize sets. Setting Selected or calling HidePlusAndAmount refreshes the badges, and
 * SetExtraAttention runs a looping bob on a fiber that OnDestroy terminates.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Fibers;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;
using VelviNia.PuzzleGame.Boosters;
using Bs2;
using VelviNia.PuzzleGame.Season;
using VelviNia.PuzzleGame.Stats;

public class StartBoosterButton : MonoBehaviour
{
	#region Inspector Variables
	
	public UILabel amountLabel;
	public UILabel UnlocksAtLevelLabel;
		
	public GameObject amountPivot;
	public GameObject plusPivot;
	public GameObject selectedPivot;
	
	public GameObject activePivot;
	public GameObject inactivePivot;
	public GameObject attentionPivot;

	public UISprite icon;

    [SerializeField]
    private GameObject freeBoosterMark;

    [SerializeField]
    private GameObject hexObject;

    public GameObject boostFinger;

	#endregion //Inspector Variables
	
	#region Class Variables
	
	public StartBoosterType BoosterId{ get; private set; }
	
	private bool selected = false;
	/// <summary>
	/// The setter refreshes the UI straight away. Initialize writes the field directly and
	/// refreshes only once, at its end.
	/// </summary>
	public bool Selected
	{
		get{ return selected; }
		set
		{
			selected = value;
			UpdateUI();
		}
	}
	
    /// <summary>
    /// While this is set, neither the amount badge nor the plus badge is shown, whatever the count.
    /// </summary>
    bool hidePlusAndAmount = false;
	
	#endregion //Class Variables
	
	#region Fiber Packet Binding
	
	private Fiber attentionAnim = new Fiber();
	
	void OnDestroy()
	{
		attentionAnim.Terminate();
	}
	
	#endregion
	
    
    //Properties
	public bool WantsAttention {
		get {
			// With no attention pivot assigned, this reads false and the setter does nothing.
			return attentionPivot != null ? attentionPivot.activeSelf : false;
		}
		set {
			if(attentionPivot != null)
            {
				attentionPivot.SetActive(value);
			}
		}
	}
    
    public void HidePlusAndAmount(bool hide)
    {
        this.hidePlusAndAmount = hide;
        // The finger is shown exactly when the plus and amount badges are hidden.
        this.boostFinger.SetActive(hide);
        // The plus and amount pivots follow the flag as UpdateUI sets them.
        UpdateUI();
    }
    
    public bool Unlocked { get; private set; }
    
    public void Initialize(StartBoosterType id, int levelId, bool checkForAttention = false, bool isBlocked = false, bool isDisabled = false)
	{
		freeBoosterMark.SetActive(false);

		selected = false;
		this.WantsAttention = false;

		var levelDb = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>("Main");
		int levelNumber = levelDb.GetHumanNumber(levelDb.GetLevel(levelId));
		// A booster is unlocked only if it is not None and the level's human number has reached
		// its unlock level. For example, with unlock level 5, level number 7 unlocks it and level
		// number 4 does not.
		this.Unlocked = (id != StartBoosterType.None) && (levelNumber >= Database.ProgressDatabase.GetUnlockLevelForBooster(id));

	    if (this.Unlocked)
	    {
	        // Blocked or disabled boosters count as locked even when the level requirement is met,
	        // so the unlock-level label is hidden.
	        if (isBlocked || isDisabled)
	        {
	            this.Unlocked = false;
                UnlocksAtLevelLabel.gameObject.SetActive(false);
	        }
	    }
        
	    if (this.Unlocked)
        {
            if (checkForAttention)
            {
                var boostManager = ManagerRepository.Get<BoostManager>();
                if (boostManager.IsBoosterNeedingAttention(id))
                {
                    this.WantsAttention = true;
                }
            }
        }
		else
		{
			// Locked buttons stop wobbling, if a Button component is present.
			var button = GetComponent<Button>();
			if(button != null)
			{
				button.ConstantWobble = false;
			}

		}
	
		BoosterId = id;
		this.icon.SpriteName = Database.BoosterDatabase.GetStartBoosterInfo(BoosterId).spriteName;
		this.icon.CorrectAspect(AspectCorrection.Fit);
			
		this.activePivot.SetActive(this.Unlocked);
		this.inactivePivot.SetActive(!this.Unlocked);
		
		UpdateUI();
	}
	
	public void UpdateUI()
	{
		var boostManager = ManagerRepository.Get<BoostManager>();
		int amount = boostManager.GetNumberOfBoosters(BoosterId);
		
        this.amountLabel.text = amount.ToString();
        int unlockLevel = Database.ProgressDatabase.GetUnlockLevelForBooster(BoosterId);
        this.UnlocksAtLevelLabel.text = unlockLevel.ToString();
        //Update Pivots
        this.amountPivot.SetActive(!this.selected && !this.hidePlusAndAmount && amount > 0);
        if (selectedPivot != null) {
            this.selectedPivot.SetActive(selected);
        }
        // The plus badge ignores selection and is never shown for None.
        this.plusPivot.SetActive(BoosterId != StartBoosterType.None && !this.hidePlusAndAmount && amount <= 0);
	}
	
	public void SetExtraAttention(bool value)
	{	
		if(value)
			attentionAnim.Start(SetExtraAttentionCr());
		else
			attentionAnim.Terminate();
	}
	
    private bool processingExtraAttention = false;
	private IEnumerator SetExtraAttentionCr()
	{
        // Returns at once while the flag from a running animation is still set.
        if(processingExtraAttention)
        {
            yield break;
        }
		// Variables
		Vector3 orgPos = gameObject.transform.localPosition;
		
		Vector3 initialPos = gameObject.transform.localPosition;
		// Reset
		yield return new Fiber.OnExit(delegate()
		{
            processingExtraAttention = false;
			gameObject.transform.localPosition = initialPos;
		});
        processingExtraAttention = true;
		// A random delay of 0 to 1 seconds desynchronises buttons that start together.
		yield return FiberHelper.Wait(Random.value, FiberHelper.WaitFlag.None);
		// Attention animation
		while(true)
		{	
			yield return FiberHelper.Wait(1f, FiberHelper.WaitFlag.None);
			yield return FiberAnimation.MoveLocalTransform(gameObject.transform, orgPos, orgPos + Vector3.up, Database.Curves.boosterAttentionCurve, 0.0f);
		}
	}
	
	public void EnableFreeBoosterMark(bool enable)
	{
		this.freeBoosterMark.SetActive(enable);
		// The free mark and the hex object are always shown in opposite states.
		this.hexObject.SetActive(!enable);
	}
}
