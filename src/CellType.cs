/// <summary>
/// Kind of board cell in a level file.
/// </summary>
public enum CellType
{
	Normal = 0,
	Disabled = 1,
	Conveyor = 2
}
