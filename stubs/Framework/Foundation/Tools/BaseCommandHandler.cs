// Replacement for the maker's console command base class: groups [CommandHandler] methods; the console itself is not part of this build.
namespace Opencoding.CommandHandlerSystem
{
	public abstract class BaseCommandHandler
	{
	}
}
