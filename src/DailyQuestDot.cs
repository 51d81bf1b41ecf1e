using System.Collections;
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// One day on the daily quest ladder. DayId is the day's index; the button sends clicks to the
/// quest view. Done days show their check, days that can no longer be reached are crossed out,
/// and chests open and close when their reward is claimed.
/// </summary>
public class DailyQuestDot : MonoBehaviour
{
	public UILabel dayLabel;
	public GameObject normalPivot;
	public GameObject chestPivot;
	public UISprite chestSprite;
	public GameObject donePivot;
	public GameObject crossPivot;
	public Transform avatarLocation;
	public Transform coinRewardPosition;
	public Transform chestRewardPosition;
	public DailyQuestInfoDialog infoDialog;
	public ScalePulsator pulsator;

	private int dayId;

	/// <summary>
	/// Setting the day also names the dot's object ("DailyQuestDot3"), so a tap can name it.
	/// </summary>
	public int DayId
	{
		get { return dayId; }
		set
		{
			dayId = value;
			gameObject.name = "DailyQuestDot" + value;
		}
	}

	public UIButton GetButton()
	{
		UIButton button = GetComponent<UIButton>();
		if (button == null)
		{
			button = gameObject.AddComponent<UIButton>();
		}
		return button;
	}

	public void UpdateUI(DailyQuestDotViewType visualType, bool isDayUnlocked, bool showQuestAsAvailable)
	{
		bool isChest = visualType != DailyQuestDotViewType.Normal;
		dayLabel.text = (DayId + 1).ToString();
		normalPivot.SetActive(!isChest);
		chestPivot.SetActive(isChest);
		if (isChest)
		{
			chestSprite.SpriteName = GetChestSpriteName(visualType, false);
		}
		donePivot.SetActive(isDayUnlocked);
		crossPivot.SetActive(!isDayUnlocked && !showQuestAsAvailable);
	}

	public void CrossOut()
	{
		crossPivot.SetActive(true);
	}

	public void ShowInfoDialog()
	{
		DailyQuestInfo info = ManagerRepository.Get<DailyQuestManager>().GetDailyQuestInfo(DayId);
		infoDialog.Show(info.Coins, info.Booster, info.Ticket);
	}

	public void HideInfoDialog()
	{
		infoDialog.Close();
	}

	public IEnumerator ChestOpenAnimation(DailyQuestDotViewType visualType)
	{
		chestSprite.SpriteName = GetChestSpriteName(visualType, true);
		yield return FiberHelper.Wait(0.5f);
	}

	public void ChestCloseEmptyAnimation(DailyQuestDotViewType visualType)
	{
		chestSprite.SpriteName = GetChestSpriteName(visualType, false);
	}

	public Vector3 GetAvatarLocation()
	{
		return avatarLocation.position;
	}

	public Vector3 GetCoinRewardPosition()
	{
		return coinRewardPosition.position;
	}

	public Vector3 GetChestRewardPosition()
	{
		return chestRewardPosition.position;
	}

	private static string GetChestSpriteName(DailyQuestDotViewType visualType, bool open)
	{
		return visualType.ToString().ToLowerInvariant() + (open ? "_open" : "_closed");
	}
}
