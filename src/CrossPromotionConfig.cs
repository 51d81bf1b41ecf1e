using System.Collections.Generic;

/// <summary>
/// Cross-promotion settings from the JSON key "CrossPromotionConfig": the promoted games and the
/// main level from which promotions show.
/// </summary>
public class CrossPromotionConfig
{
	public CrossPromotionConfig()
	{
		CrossPromotionEntries = new List<CrossPromotionEntryConfig>();
	}

	[JsonSerializable("LevelNrRequired")]
	public int LevelNrRequired { get; set; }

	[JsonSerializable("CrossPromotionEntries", typeof(CrossPromotionEntryConfig))]
	public List<CrossPromotionEntryConfig> CrossPromotionEntries { get; set; }
}
