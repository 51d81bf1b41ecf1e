// Replacement for the maker's map library: what an avatar shows of a user (portrait, VIP crown).
using System.Reflection;

namespace Synetro
{
	/// <summary>
	/// Reads the player's VIP state from the game's VIP manager (its UserIsVip()); portraits are
	/// the default ones.
	/// </summary>
	public class MapAvatarDataProvider
	{
		protected readonly object vipManager;

		public MapAvatarDataProvider(CloudClient cloudClient, object vipManager)
		{
			this.vipManager = vipManager;
		}

		public bool IsPlayerVip
		{
			get
			{
				if (vipManager == null)
				{
					return false;
				}
				MethodInfo method = vipManager.GetType().GetMethod("UserIsVip", BindingFlags.Public | BindingFlags.Instance, null, new System.Type[0], null);
				return method != null && (bool)method.Invoke(vipManager, null);
			}
		}

		/// <summary>
		/// A signed-in user's picture is not loaded (no network): every portrait is the default one,
		/// named after the user when there is one.
		/// </summary>
		public string GetPortrait(CloudUser user)
		{
			return user != null ? "portrait:" + user : "default";
		}
	}
}
