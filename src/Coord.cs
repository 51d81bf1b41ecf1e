/// <summary>
/// Column (x) and row (y) of a board cell; y 0 is the bottom row.
/// </summary>
public struct Coord
{
	public int x;
	public int y;

	public Coord(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public override string ToString()
	{
		return string.Format("({0},{1})", x, y);
	}
}
