// Stand-in for the maker's service namespaces the files name (VelviNia.RateUs, GameServices, VelviNia.Consent, VelviNia.AgeInfo.UI, Modules.General.Monetization); the types they use are declared beside.
namespace VelviNia.RateUs
{
	internal static class RateUsNamespace
	{
	}
}

namespace GameServices
{
	internal static class GameServicesNamespace
	{
	}
}

namespace VelviNia.Consent
{
	internal static class ConsentNamespace
	{
	}
}

namespace VelviNia.AgeInfo.UI
{
	internal static class AgeInfoUINamespace
	{
	}
}

namespace Modules.General.Monetization
{
	internal static class MonetizationNamespace
	{
	}
}
