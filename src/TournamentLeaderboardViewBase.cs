using UnityEngine;

using VelviNia.Foundation;

public abstract class TournamentLeaderboardViewBase : UIView
{
	[Header("Base Components")]
    [SerializeField]
    protected UIListPanel itemList;

	[SerializeField]
	protected UILabel timerLabel;

    [SerializeField]
    protected Instantiator.Instantiator myItemObjectInstantiator;

    [SerializeField]
    protected GameObject elementPrefab;

	[SerializeField]
	protected GameObject loadingSpinner;

	protected UIElement myCellElement;
    protected Vector2 focusPosition;
    protected Vector2 focusSize;
    
    protected CloudClient cloudClient;

	protected override void ViewLoad(object[] parameters)
	{
		// Must be set before UpdateTable, which reads cloudClient.
		cloudClient = ManagerRepository.Get<CloudClient>();

		// Show all cells except the "my score" cell
		itemList.OnCellVisibilityChanged += OnCellVisibilityChanged;

        // Initialize leaderboard UI
        UpdateTable();
    }

    protected void Update()
    {
		// Unity calls this every frame, so the timer text is refreshed each frame.
		timerLabel.text = GetTimeRemainingAsString();
    }

    private void OnCellVisibilityChanged(UIElement element, bool enable)
	{
		if (myCellElement == element && myItemObjectInstantiator != null)
		{
			// The pinned copy is visible only while the player's own row is not.
			myItemObjectInstantiator.gameObject.SetActive(!enable);
		}
	}

	protected void OnMyItemClicked (UIEvent e)
    {
        // Animate where we are focusing it with respect to the total scroll panel and the "Y" coordinate of the item
        itemList.SetScrollAnimated(new Vector2(0, -(itemList.TotalContentSize.y - (focusPosition.y - focusSize.y * 0.5f))), 0.25f, null);
    }

	protected void OnCloseClicked (UIEvent e)
	{
		Close(0);
	}

	protected abstract string GetTimeRemainingAsString ();
    protected abstract void UpdateTable();
}
