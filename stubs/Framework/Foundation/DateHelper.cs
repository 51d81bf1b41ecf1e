// Replacement for the maker's DateHelper: local day numbers and the "no date" marker.
using System;

public static class DateHelper
{
	/// <summary>
	/// The "not set" date: 1970-01-01 UTC.
	/// </summary>
	public static readonly DateTime DefaultTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	private static readonly DateTime LocalEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);

	/// <summary>
	/// Days since 1970-01-01 in local time: it changes at local midnight.
	/// </summary>
	public static int GetDayID()
	{
		return (int)(DateTime.Now.Date - LocalEpoch).TotalDays;
	}

	/// <summary>
	/// Local midnight that starts the given day.
	/// </summary>
	public static DateTime GetLocalTimeFromDayID(int dayId)
	{
		return LocalEpoch.AddDays(dayId);
	}
}
