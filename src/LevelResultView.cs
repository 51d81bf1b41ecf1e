using UnityEngine;

/// <summary>
/// Result of a won level outside the main map (parameters[0] is the flow's
/// GameFlow.LevelFlowParameters): title, score and stars. Closes with a LevelResultAction.
/// </summary>
public class LevelResultView : UIView
{
	public enum LevelResultAction
	{
		Back = 0,
		PlayNext = 1
	}

	public UILabel title;
	public UILabel subtitle;
	public UILabel score;
	public GameObject[] stars;

	protected override void ViewLoad(object[] parameters)
	{
		// parameters[0] must be the flow's parameters, or the cast throws.
		GameFlow.LevelFlowParameters data = (GameFlow.LevelFlowParameters)parameters[0];
		title.text = !string.IsNullOrEmpty(data.titleText) ? data.titleText : L.Get("Level Complete");
		subtitle.text = data.subtitleText;
		score.text = L.FormatNumber(data.points);
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].SetActive(i < data.numberOfStars);
		}
	}

	private void BackClicked(UIEvent e)
	{
		Close(LevelResultAction.Back);
	}

	private void PlayNextClicked(UIEvent e)
	{
		Close(LevelResultAction.PlayNext);
	}
}
