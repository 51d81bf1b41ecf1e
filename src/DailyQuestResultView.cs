using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// Shown on the return to the map after a won daily quest level, before the quest ladder opens
/// to hand out the day's reward. Closes with 0.
/// </summary>
public class DailyQuestResultView : UIView
{
	[SerializeField]
	private UILabel description;

	protected override void ViewLoad(object[] parameters)
	{
		DailyQuestManager dailyQuestManager = ManagerRepository.Get<DailyQuestManager>();
		description.text = string.Format(L.Get("Daily quest {0} completed!"), dailyQuestManager.GetActiveQuestNumberForAnalytics());
	}

	private void DismissClicked(UIEvent e)
	{
		Close(0);
	}
}
