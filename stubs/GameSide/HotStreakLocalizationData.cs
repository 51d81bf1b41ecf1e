// Stands in for the maker's hot streak feature library (VelviNia.PuzzleGame.HotStreak.Data): the texts the game shows for it.
namespace VelviNia.PuzzleGame.HotStreak.Data
{
    public static class HotStreakLocalizationData
    {
        public static string LevelAbandonTitleText()
        {
            return L.Get("Leave the level?");
        }

        public static string LevelAbandonDescriptionText()
        {
            return L.Get("You will lose your Hot Streak if you leave now.");
        }
    }
}
