// Replacement for the maker's hard levels library (VelviNia.HardLevels): the feature under which levels marked hard in their database play as hard.
using VelviNia.FeatureManager;

namespace VelviNia.HardLevels.HardLevels
{
	public class HardLevelsManager : FeatureTypeHandlerBase
	{
		public const string FEATURE_TYPE = "hard-levels";

		public HardLevelsManager() : base(FEATURE_TYPE)
		{
		}
	}
}
