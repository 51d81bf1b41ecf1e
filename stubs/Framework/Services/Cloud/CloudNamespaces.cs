// Stand-in for the game server client's namespaces (VelviNia.SynetroDB, VelviNia.Rest, P31RestKit): the files name them; what they use from them is declared beside.
namespace VelviNia.SynetroDB
{
	/// <summary>
	/// Marker: the record classes' JSON attribute ([JsonSerializable]) is global.
	/// </summary>
	internal static class SynetroDBNamespace
	{
	}
}

namespace VelviNia.Rest
{
	internal static class RestNamespace
	{
	}
}

namespace P31RestKit
{
	internal static class P31RestKitNamespace
	{
	}
}
