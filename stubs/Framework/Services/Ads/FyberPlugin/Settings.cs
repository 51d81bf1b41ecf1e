// Stand-in for the Fyber ads SDK (FyberPlugin): the SDK's notice settings (no notice is shown).
namespace FyberPlugin
{
	public class Settings
	{
		public Settings NotifyUserOnCompletion(bool notify)
		{
			return this;
		}

		public Settings NotifyUserOnReward(bool notify)
		{
			return this;
		}
	}
}
