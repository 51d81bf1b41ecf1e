/// <summary>
/// Face shown beside a tutorial message.
/// </summary>
public enum TutorialFaceType
{
	Normal = 0,
	Happy = 1
}
