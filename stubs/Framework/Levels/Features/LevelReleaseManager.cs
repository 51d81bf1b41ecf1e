// Replacement for the maker's level release library: the feature that releases new main levels (its updates make the map save the progress).
using VelviNia.FeatureManager;

namespace VelviNia.PuzzleGame.Gate
{
	public class LevelReleaseManager : FeatureTypeHandlerBase
	{
		public const string FEATURE_TYPE = "level-release";

		public LevelReleaseManager() : base(FEATURE_TYPE)
		{
		}
	}
}
