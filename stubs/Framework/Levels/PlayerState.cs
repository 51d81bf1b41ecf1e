// Replacement for the maker's puzzle game library: the player's progress as other libraries read it.
using VelviNia.PuzzleGame.MainLevels;

namespace PuzzleGame
{
	public static class PlayerState
	{
		public static int FarthestUnlockedLevelHumanNumber
		{
			get { return MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber(); }
		}
	}
}
