// Replacement for the maker's libraries: namespaces the game's files import that hold no type the game uses (each keeps one internal marker so the import resolves).
namespace VelviNia.MapStreaming
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.MapPopups
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.MapPickLevel
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.MapPickLevel.MainMap
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGames.UserInterface
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGames.UserInterface.Popups
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGames.UserInterface.Maps
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGames.Gameplay
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGames.GameFlow
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGameLogic.Views
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGameLogic.ResourceHandling
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.Boosters
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.Stats
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.StartBooster
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.SpecialContinue.PublicScripts.API
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PlayerRewardOffers.Model
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.Season
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.Presents
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.LevelGoals
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.Gui.Timers
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.GameCore
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.Dlc.Gate
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.Dlc.Boosts
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.DailyQuests
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.BoosterGem
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.Achievements
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleEngine
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.Piglet.Promos
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.Piglet.Promos.Gui
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.GuiUtilities.HoverText
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.GoalTracker
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.Tournaments
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.Tournaments.Scripts.Managers
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.Tournaments.DataClasses
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.DailyQuests
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.DailyQuests.Scripts.Managers
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.CommonUi
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.Localization
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace Synetro.TilePuzzleEngine.ResultActions
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace Buildings
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.PuzzleGame.Foundation
{
	internal static class LevelsNamespaceMarker
	{
	}
}

namespace VelviNia.CommandHandlers
{
	internal static class LevelsNamespaceMarker
	{
	}
}
