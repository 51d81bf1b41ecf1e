/// <summary>
/// The six hex directions, clockwise from Up, 60 degrees apart. COUNT is the number of
/// directions; board code treats it as "no step" (the cell itself).
/// </summary>
public enum Direction
{
	Up = 0,
	UpRight = 1,
	DownRight = 2,
	Down = 3,
	DownLeft = 4,
	UpLeft = 5,
	COUNT = 6
}
