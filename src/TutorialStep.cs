using System.Collections.Generic;

/// <summary>
/// One step of a level's tutorial: the message, how it is dismissed, the cells left unmasked
/// (indices into the board; empty leaves the board unmasked), the cell the finger hint starts at
/// (-1 for none) and the cell a power piece made during the step goes to (-1 for a random one).
/// </summary>
[System.Serializable]
public class TutorialStep
{
	public string message = "";
	public TutorialDismissType dismissType;
	public TutorialFaceType faceType;
	public List<int> activeCells = new List<int>();
	public int fingerStartIndex = -1;
	public int spawnBeeAtIndex = -1;
}
