// Replacement for the maker's FeatureTypeCustomData (VelviNia.FeatureManager.DataClasses): custom data kept per feature type; the base holds none.
namespace VelviNia.FeatureManager.DataClasses
{
	public class FeatureTypeCustomData
	{
	}
}
