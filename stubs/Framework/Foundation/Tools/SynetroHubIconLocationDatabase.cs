// Replacement for the maker's hub icon table (VelviNia.RuntimeTools), a data asset loaded through Resources.
using UnityEngine;

namespace VelviNia.RuntimeTools
{
	public class SynetroHubIconLocationDatabase : ScriptableObject
	{
		public IconResource[] iconResources = new IconResource[0];
	}
}
