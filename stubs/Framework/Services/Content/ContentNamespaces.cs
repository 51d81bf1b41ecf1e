// Stand-in for the maker's content-service namespaces the files name (user-generated content).
namespace VelviNia.PuzzleGame.UserGeneratedContent.UGCServices
{
	internal static class UGCServicesNamespace
	{
	}
}

namespace VelviNia.PuzzleGame.UserGeneratedContent.UGCData
{
	internal static class UGCDataNamespace
	{
	}
}
