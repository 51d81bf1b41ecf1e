// Replacement for the maker's map library: the dot a map builder places for a level.
public class MapDot : LevelDot
{
}
