// Replacement for the maker's VelviNia.Foundation service registry: managers are registered once and read by type.
using System;
using System.Collections.Generic;

namespace VelviNia.Foundation
{
	public static class ManagerRepository
	{
		private static readonly Dictionary<Type, object> managers = new Dictionary<Type, object>();

		/// <summary>
		/// The instance registered under T, else the first registered instance assignable to T, else default.
		/// </summary>
		public static T Get<T>()
		{
			object manager;
			if (managers.TryGetValue(typeof(T), out manager))
			{
				return (T)manager;
			}
			foreach (object candidate in managers.Values)
			{
				if (candidate is T)
				{
					return (T)candidate;
				}
			}
			return default(T);
		}

		/// <summary>
		/// Registers (or replaces) the instance under T; null removes it.
		/// </summary>
		public static void Set<T>(T manager)
		{
			if (manager == null)
			{
				managers.Remove(typeof(T));
			}
			else
			{
				managers[typeof(T)] = manager;
			}
		}
	}
}
