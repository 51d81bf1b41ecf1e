using UnityEngine;
using VelviNia.Foundation;

/// <summary>
/// One level dot on the tournament map. DotId is the level's index in the tournament; the dot's
/// button sends its clicks to the tournament view (receiver and method are set by the view).
/// </summary>
public class TournamentDot : MonoBehaviour
{
	public UILabel levelLabel;
	public UILabel scoreLabel;
	public GameObject lockedPivot;
	public GameObject unlockedPivot;
	public GameObject[] stars;

	public int DotId { get; set; }

	public bool IsUnlocked { get; private set; }

	/// <summary>
	/// The dot's object is named after its level ("TournamentDot0"), so a tap can name it.
	/// </summary>
	public void Initialize(int dotId)
	{
		DotId = dotId;
		gameObject.name = "TournamentDot" + dotId;
		UpdateUI();
	}

	/// <summary>
	/// The button sits on the dot itself, so a click's sender carries this component.
	/// </summary>
	public UIButton GetButton()
	{
		UIButton button = GetComponent<UIButton>();
		if (button == null)
		{
			button = gameObject.AddComponent<UIButton>();
		}
		return button;
	}

	public void UpdateUI()
	{
		TournamentManager manager = ManagerRepository.Get<TournamentManager>();
		IsUnlocked = manager.IsLevelUnlocked(DotId);
		int score = manager.GetScoreForDot(DotId);
		int starCount = manager.GetStarsForDot(DotId);

		if (levelLabel != null)
		{
			levelLabel.text = (DotId + 1).ToString();
		}
		if (scoreLabel != null)
		{
			scoreLabel.text = score > 0 ? L.FormatNumber(score) : string.Empty;
		}
		if (lockedPivot != null)
		{
			lockedPivot.SetActive(!IsUnlocked);
		}
		if (unlockedPivot != null)
		{
			unlockedPivot.SetActive(IsUnlocked);
		}
		if (stars != null)
		{
			for (int i = 0; i < stars.Length; i++)
			{
				stars[i].SetActive(i < starCount);
			}
		}
	}
}
