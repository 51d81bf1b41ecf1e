// Replacement for the maker's level library (MainLevels): the name of a map and its level database ("Main", "Daily", ...).
public struct MapIdentifier
{
	readonly string name;

	public MapIdentifier(string name)
	{
		this.name = name;
	}

	public static implicit operator MapIdentifier(string name)
	{
		return new MapIdentifier(name);
	}

	public static bool operator ==(MapIdentifier a, MapIdentifier b)
	{
		return a.ToString() == b.ToString();
	}

	public static bool operator !=(MapIdentifier a, MapIdentifier b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is MapIdentifier && (MapIdentifier)obj == this;
	}

	public override int GetHashCode()
	{
		return ToString().GetHashCode();
	}

	public override string ToString()
	{
		return name ?? string.Empty;
	}
}
