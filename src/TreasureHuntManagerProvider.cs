using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The treasure hunt's screens: the chest reward and the message that the hunt is over.
/// </summary>
public class TreasureHuntManagerProvider
{
	public IEnumerator ShowRewardView(List<ItemAmount> rewardItems)
	{
		yield return UIViewManager.Instance.ShowView<TreasureHuntRewardView>(rewardItems).WaitForClose();
	}

	public IEnumerator ShowFeatureEndedView()
	{
		yield return UIViewManager.Instance.ShowView<MessageBoxView>(L.Get("Treasure Hunt"), L.Get("The treasure hunt has ended. See you next time!"), L.Get("Ok")).WaitForClose();
	}
}
