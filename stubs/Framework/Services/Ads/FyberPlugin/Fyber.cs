// Stand-in for the Fyber ads SDK (FyberPlugin): the SDK start-up builder; nothing is contacted.
namespace FyberPlugin
{
	public class Fyber
	{
		private Fyber(string appId)
		{
			AppId = appId;
		}

		public string AppId { get; private set; }

		public string UserId { get; private set; }

		public static Fyber With(string appId)
		{
			return new Fyber(appId);
		}

		public Fyber WithUserId(string userId)
		{
			UserId = userId;
			return this;
		}

		public Fyber WithSecurityToken(string securityToken)
		{
			return this;
		}

		public Settings Start()
		{
			return new Settings();
		}
	}
}
