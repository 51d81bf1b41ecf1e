using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// Tells the player that quest days have passed unplayed and those quests are lost; shown before
/// the ladder crosses them out. Closes with 0.
/// </summary>
public class DailyQuestInfoDaysView : UIView
{
	[SerializeField]
	private UILabel description;

	protected override void ViewLoad(object[] parameters)
	{
		int lost = ManagerRepository.Get<DailyQuestManager>().GetNewNumberOfUnavailableQuests();
		description.text = lost == 1
			? L.Get("You missed a day, so one quest can no longer be played.")
			: string.Format(L.Get("You missed some days, so {0} quests can no longer be played."), lost);
	}

	private void DismissClicked(UIEvent e)
	{
		Close(0);
	}
}
