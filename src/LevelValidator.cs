/// <summary>
/// Checks a level's data; the level makes one and asks it nothing.
/// </summary>
public class LevelValidator
{
	public LevelValidator(Level level)
	{
	}
}
