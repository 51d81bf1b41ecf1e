// Stand-in for the maker's ad-group context (AdGroupContext): where a promotion was shown, named by a string (the map popups pass theirs as text).
using System;

public struct AdGroupContext : IEquatable<AdGroupContext>
{
	public static readonly AdGroupContext Banner = new AdGroupContext("Banner");
	public static readonly AdGroupContext SynetroHub = new AdGroupContext("SynetroHub");

	private readonly string name;

	private AdGroupContext(string name)
	{
		this.name = name ?? string.Empty;
	}

	public static explicit operator AdGroupContext(string name)
	{
		return new AdGroupContext(name);
	}

	public static bool operator ==(AdGroupContext a, AdGroupContext b)
	{
		return a.Equals(b);
	}

	public static bool operator !=(AdGroupContext a, AdGroupContext b)
	{
		return !a.Equals(b);
	}

	public bool Equals(AdGroupContext other)
	{
		return string.Equals(ToString(), other.ToString(), StringComparison.Ordinal);
	}

	public override bool Equals(object obj)
	{
		return obj is AdGroupContext && Equals((AdGroupContext)obj);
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
