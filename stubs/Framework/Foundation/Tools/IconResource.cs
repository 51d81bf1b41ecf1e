// Replacement for the maker's hub icon entry (VelviNia.RuntimeTools): which icon belongs to which game id.
using System;

namespace VelviNia.RuntimeTools
{
	[Serializable]
	public class IconResource
	{
		public string gameId = string.Empty;
	}
}
