// Replacement for the maker's FeatureManager: its nested types (schedule entries, the server DTO, the running-feature state contract, the provider, stabilized time).
using System;
using System.Collections;
using System.Globalization;

public partial class FeatureManager
{
	public interface IFeatureManagerProvider
	{
		Hashtable AdditionalTargetingParameters { get; }

		com.adjust.sdk.AdjustAttribution GetAdjustAttribution { get; }
	}

	/// <summary>
	/// The saved state of a feature that the client starts and ends by name.
	/// </summary>
	public interface IRunningFeaturePersistableState
	{
		FeatureScheduleInfo RunningFeature { get; set; }

		DateTime ClientStartDate { get; set; }

		string GetFeatureName();

		void Save();
	}

	/// <summary>
	/// One scheduled feature instance. An empty one (no Id) means "not running".
	/// </summary>
	public class FeatureScheduleInfo
	{
		public FeatureScheduleInfo()
		{
			StartDate = DateHelper.DefaultTime;
			EndDate = DateHelper.DefaultTime;
			Meta = new Hashtable();
		}

		[JsonSerializable("id")]
		public string Id { get; set; }

		[JsonSerializable("name")]
		public string Name { get; set; }

		[JsonSerializable("type")]
		public string Type { get; set; }

		[JsonSerializable("sd")]
		public DateTime StartDate { get; set; }

		[JsonSerializable("ed")]
		public DateTime EndDate { get; set; }

		[JsonSerializable("meta")]
		public Hashtable Meta { get; set; }

		public bool IsRunning
		{
			get { return !string.IsNullOrEmpty(Id); }
		}

		public override bool Equals(object obj)
		{
			FeatureScheduleInfo other = obj as FeatureScheduleInfo;
			return other != null && other.Id == Id && other.Name == Name && other.Type == Type
				&& other.StartDate == StartDate && other.EndDate == EndDate;
		}

		public override int GetHashCode()
		{
			return (Id ?? string.Empty).GetHashCode() ^ StartDate.GetHashCode();
		}
	}

	/// <summary>
	/// A schedule entry as the server (or the configuration's "FeatureSchedule" section) sends it:
	/// start/end in unix seconds, or a repeating window of "duration" seconds every "period" seconds
	/// (from unix time "start", default 0), whose instance id is "id-N".
	/// </summary>
	public class FeatureScheduleInfoDTO
	{
		[JsonSerializable("id")]
		public string Id { get; set; }

		[JsonSerializable("name")]
		public string Name { get; set; }

		[JsonSerializable("type")]
		public string Type { get; set; }

		[JsonSerializable("start")]
		public long Start { get; set; }

		[JsonSerializable("end")]
		public long End { get; set; }

		[JsonSerializable("period")]
		public long Period { get; set; }

		[JsonSerializable("duration")]
		public long Duration { get; set; }

		public long ServerTime { get; set; }

		public Hashtable RawMetaData { get; set; }

		public FeatureScheduleInfo ToScheduleInfo(DateTime now)
		{
			long start = Start;
			long end = End;
			string id = Id;
			if (Period > 0)
			{
				long nowSeconds = new DateTimeOffset(now).ToUnixTimeSeconds();
				long instance = (long)Math.Floor((nowSeconds - Start) / (double)Period);
				start = Start + instance * Period;
				end = start + (Duration > 0 ? Duration : Period);
				id = Id + "-" + instance.ToString(CultureInfo.InvariantCulture);
			}
			return new FeatureScheduleInfo
			{
				Id = id,
				Name = string.IsNullOrEmpty(Name) ? Type : Name,
				Type = string.IsNullOrEmpty(Type) ? Name : Type,
				StartDate = DateTimeOffset.FromUnixTimeSeconds(start).UtcDateTime,
				EndDate = DateTimeOffset.FromUnixTimeSeconds(end).UtcDateTime,
				Meta = RawMetaData ?? new Hashtable()
			};
		}
	}

	/// <summary>
	/// The clock features run on: the machine's UTC clock, moved by the offset to the server's clock.
	/// </summary>
	public static class StabilizedTime
	{
		public static TimeSpan Offset { get; set; }

		public static DateTime UtcNow
		{
			get { return DateTime.UtcNow + Offset; }
		}

		/// <summary>
		/// Takes the offset between the last server time the manager received and the local clock.
		/// </summary>
		public static void SyncTime(FeatureManager featureManager)
		{
			if (featureManager != null && featureManager.LastServerTime > 0)
			{
				DateTime server = DateTimeOffset.FromUnixTimeSeconds(featureManager.LastServerTime).UtcDateTime;
				Offset = server - featureManager.LastServerTimeReceivedAt;
			}
		}
	}
}
