// Stand-in for the maker's Facebook library namespaces the files name (VelviNia.FacebookExtras, Synetro.FacebookClient); the types they use are global.
namespace VelviNia.FacebookExtras
{
	internal static class FacebookExtrasNamespace
	{
	}
}

namespace Synetro.FacebookClient
{
	internal static class FacebookClientNamespace
	{
	}
}
