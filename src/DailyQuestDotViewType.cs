/// <summary>
/// How a quest day looks on the ladder: a plain reward dot or one of the four chests.
/// </summary>
public enum DailyQuestDotViewType
{
	Normal,
	Chest1,
	Chest2,
	Chest3,
	Chest4
}
