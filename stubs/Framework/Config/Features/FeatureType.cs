// Replacement for the maker's FeatureType enum: the game features that unlock at a level on the map.
public enum FeatureType
{
	DailyQuests,
	Tournament,
	VIB
}
