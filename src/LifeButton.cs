using UnityEngine;
using VelviNia.Foundation;

/// <summary>
/// The lives bar on the map: the number of lives (or the infinity mark while they are unlimited)
/// and the time until the next life.
/// </summary>
public class LifeButton : MonoBehaviour
{
    public UILabel livesLabel;

    public UILabel timerLabel;

    public GameObject infinityIcon;

    void Update()
    {
        LivesManager livesManager = ManagerRepository.Get<LivesManager>();
        UserSettingsManager userSettingsManager = ManagerRepository.Get<UserSettingsManager>();
        if (livesManager == null || userSettingsManager == null)
        {
            return;
        }

        bool unlimited = livesManager.HasInfiniteLives();
        infinityIcon.SetActive(unlimited);
        livesLabel.gameObject.SetActive(!unlimited);
        livesLabel.text = userSettingsManager.Lives.ToString();

        string timeLeft = livesManager.GetTimeLeftString();
        timerLabel.text = string.IsNullOrEmpty(timeLeft) ? L.Get("Full") : timeLeft;
    }
}
