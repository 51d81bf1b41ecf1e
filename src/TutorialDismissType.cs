/// <summary>
/// How a tutorial step is finished.
/// </summary>
public enum TutorialDismissType
{
	TapToContinue = 0,
	ConnectAll = 1,
	UseBoosterBomb = 2,
	UseBoosterExtraMoves = 3
}
