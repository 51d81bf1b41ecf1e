// Stand-in for the Fyber ads SDK (FyberPlugin): the SDK's notice settings.
namespace FyberPlugin
{
	public class Settings
	{
		public bool NotifiesOnCompletion { get; private set; }

		public bool NotifiesOnReward { get; private set; }

		public Settings NotifyUserOnCompletion(bool notify)
		{
			NotifiesOnCompletion = notify;
			return this;
		}

		public Settings NotifyUserOnReward(bool notify)
		{
			NotifiesOnReward = notify;
			return this;
		}
	}
}
