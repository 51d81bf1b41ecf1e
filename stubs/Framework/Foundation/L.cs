// Replacement for the maker's localisation class L: no translations are shipped, so a key is its own text, formatted with the arguments.
using System;
using System.Globalization;

public static class L
{
	/// <summary>
	/// The key text; with arguments, string.Format of the key with them.
	/// </summary>
	public static string Get(string key, params object[] args)
	{
		if (key == null)
		{
			return string.Empty;
		}
		return args == null || args.Length == 0 ? key : string.Format(CultureInfo.InvariantCulture, key, args);
	}

	public static string _(string key, params object[] args)
	{
		return Get(key, args);
	}

	/// <summary>
	/// Thousands separated: 12345 gives "12,345".
	/// </summary>
	public static string FormatNumber(long number)
	{
		return number.ToString("N0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// "H:MM:SS" (hours not padded, e.g. "5:03:07", "26:00:00"); zero or less gives the given text.
	/// </summary>
	public static string FormatSecondsAsColumnSeparated(double seconds, string zeroText)
	{
		if (seconds <= 0)
		{
			return zeroText;
		}
		long total = (long)Math.Ceiling(seconds);
		return string.Format(CultureInfo.InvariantCulture, "{0}:{1:D2}:{2:D2}", total / 3600, (total % 3600) / 60, total % 60);
	}
}
