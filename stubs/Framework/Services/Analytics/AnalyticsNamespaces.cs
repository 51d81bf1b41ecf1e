// Stand-in for the maker's analytics namespaces the files name (VelviNia.Analytic, VelviNia.PuzzleGame.Analytics); the types they use are declared elsewhere.
namespace VelviNia.Analytic
{
	internal static class AnalyticNamespace
	{
	}
}

namespace VelviNia.PuzzleGame.Analytics
{
	internal static class PuzzleGameAnalyticsNamespace
	{
	}
}
