// Replacement for the maker's static configuration resources: the LegacyResources.StaticConfig namespace, which src imports but calls nothing from.
namespace LegacyResources.StaticConfig
{
	internal static class LegacyResourcesNamespaceMarker
	{
	}
}
