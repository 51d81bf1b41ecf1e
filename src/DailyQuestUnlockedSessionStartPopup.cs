/*
 * A map popup that forwards to the daily quest manager, passing the farthest unlocked level index.
 */
using Synetro;
using VelviNia.PuzzleGame.MainLevels;

public class DailyQuestUnlockedSessionStartPopup: MapPopupManager.IMapPopup
{
    private readonly DailyQuestManager dailyQuestManager;

    public DailyQuestUnlockedSessionStartPopup(DailyQuestManager dailyQuestManager)
    {
        this.dailyQuestManager = dailyQuestManager;
    }

    // MapPopupManager.IMapPopup
    public void TryShowPopup(int unlockedLevelIndex, MapPopupManager.PopupFlow popupFlow)
    {
        // -1 is the only index that triggers the forward. Any other value makes this call do
        // nothing.
        if (unlockedLevelIndex == -1)
        {
            dailyQuestManager.TryShowPopup(MainProgressionManager.Instance.GetFarthestUnlockedLevelIndex(), popupFlow);
        }
    }
}
