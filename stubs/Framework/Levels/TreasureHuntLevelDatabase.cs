// Replacement for the maker's treasure hunt library: the treasure hunt levels and the chest at the end ("Levels/TreasureHunt").
public class TreasureHuntLevelDatabase : LevelDatabase
{
	public override string GetAnalyticsDescriptor()
	{
		return "treasure-hunt";
	}
}
