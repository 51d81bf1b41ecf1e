// Replacement for the maker's gate library (Synetro.Gates): the map's progression after a gate opened.
using System.Collections;
using Fibers;

namespace Synetro.Gates
{
	public class GateHelper
	{
		/// <summary>
		/// Redraws the open map's dots and walks the avatar from the opened gate to the next level.
		/// </summary>
		public IEnumerator DoUnlockedProgression()
		{
			MapViewBase map = MapViewBase.Current;
			if (map == null)
			{
				yield break;
			}
			map.UpdateAll();
			yield return map.MoveAvatarToFarthestUnlockedLevel();
		}

		public void StartDoUnlockedProgression()
		{
			FiberCtrl.Pool.Run(DoUnlockedProgression(), false);
		}
	}
}
