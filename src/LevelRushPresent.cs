using UnityEngine;

/// <summary>
/// A level rush present on the main map, on the dot of the level that wins it. A tap shows what it
/// holds.
/// </summary>
public class LevelRushPresent : MonoBehaviour
{
	public int rewardIndex;

	private void Awake()
	{
		UIButton button = GetComponent<UIButton>();
		if (button == null)
		{
			button = gameObject.AddComponent<UIButton>();
		}
		button.receiver = gameObject;
		button.methodName = "PresentClicked";
	}

	private void PresentClicked(UIEvent e)
	{
		UIViewManager.Instance.ShowView<LevelRushPresentInfoView>(rewardIndex);
	}
}
