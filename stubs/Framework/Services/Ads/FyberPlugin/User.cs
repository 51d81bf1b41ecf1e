// Stand-in for the Fyber ads SDK (FyberPlugin): the user data handed to the SDK.
namespace FyberPlugin
{
	public static class User
	{
		public static bool IsPayingUser { get; private set; }

		public static void SetIap(bool isPayingUser)
		{
			IsPayingUser = isPayingUser;
		}
	}
}
