// Replacement for the maker's LorbeTo analytics library: the configuration's "AnalyticsConfig" section.
namespace LorbeTo
{
	public class Config
	{
		[JsonSerializable("Enabled")]
		public bool Enabled { get; set; }
	}
}
