// Replacement for the maker's level library (MainLevels): a level's best result.
public interface ILevelAccomplishment
{
	int Stars { get; set; }

	int Points { get; set; }
}
