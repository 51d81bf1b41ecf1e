/// <summary>
/// Promotion window given as start and end date strings, plus an availability flag.
/// </summary>
public class GooglePromotionConfig
{
    [JsonSerializable("PromotionStartDate")]
    public string PromotionStartDate { get; set; }

    [JsonSerializable("PromotionEndDate")]
    public string PromotionEndDate { get; set; }

    [JsonSerializable("PromotionAvailable")]
    public bool PromotionAvailable { get; set; }
}
