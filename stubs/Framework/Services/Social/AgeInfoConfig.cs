// Stand-in for the maker's age-gate library settings (VelviNia.AgeInfo.AgeInfoConfig), configuration section "AgeInfoConfig".
namespace VelviNia.AgeInfo
{
	public class AgeInfoConfig
	{
		public AgeInfoConfig()
		{
			MinimumAge = 13;
		}

		/// <summary>
		/// Whether players are asked their age.
		/// </summary>
		[JsonSerializable("Enabled")]
		public bool Enabled { get; set; }

		/// <summary>
		/// The youngest age allowed to play.
		/// </summary>
		[JsonSerializable("MinimumAge")]
		public int MinimumAge { get; set; }
	}
}
