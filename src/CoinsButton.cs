/*
 * Shows the user's coin count but refreshes it lazily. Coin-change events only set a dirty flag,
 * and Update rewrites the label at most once per frame while refreshing is not paused.
 */
using VelviNia.Foundation;
using UnityEngine;

public class CoinsButton : MonoBehaviour
{
	public UILabel coins;

	private bool isUpdatePaused;
	private bool isDirty;
	
	private void OnEnable()
	{
		RefreshCoins();
		ManagerRepository.Get<UserSettingsManager>().CoinsChanged += RefreshCoins;
	}

	private void OnDisable()
	{
		ManagerRepository.Get<UserSettingsManager>().CoinsChanged -= RefreshCoins;
	}

	private void RefreshCoins()
	{
		isDirty = true;
	}

	public void SetPauseRefreshingCoins(bool enable)
	{
		isUpdatePaused = enable;

		// Unpausing forces a refresh on the next Update.
		if (!isUpdatePaused)
			isDirty = true;
	}

	private void Update()
	{
		if (!isDirty)
			return;

		if (isUpdatePaused)
			return;

		isDirty = false;
		coins.text = ManagerRepository.Get<UserSettingsManager>().GetCoins().ToString();
	}
}
