/// <summary>
/// One promoted game: its id (naming its view "View{ID}Ad" and button "Button{ID}Ad"), whether it
/// runs, its priority and how often its view may show, the app scheme that tells whether it is
/// installed, its store link and its click trackers.
/// </summary>
public class CrossPromotionEntryConfig
{
	[JsonSerializable("ID")]
	public string ID { get; set; }

	[JsonSerializable("IsActive")]
	public bool IsActive { get; set; }

	/// <summary>
	/// 0 means no priority.
	/// </summary>
	[JsonSerializable("Priority")]
	public int Priority { get; set; }

	[JsonSerializable("MaxViews")]
	public int MaxViews { get; set; }

	[JsonSerializable("HideInHUB")]
	public bool HideInHUB { get; set; }

	[JsonSerializable("IgnoreBadge")]
	public bool IgnoreBadge { get; set; }

	[JsonSerializable("SchemeURLGoogle")]
	public string SchemeURLGoogle { get; set; }

	[JsonSerializable("StoreURLGoogle")]
	public string StoreURLGoogle { get; set; }

	[JsonSerializable("TrackerGoogle")]
	public string TrackerGoogle { get; set; }

	[JsonSerializable("TrackerAmazon")]
	public string TrackerAmazon { get; set; }

	[JsonSerializable("TrackeriOS")]
	public string TrackeriOS { get; set; }
}
