// Replacement for the maker's ActivatedFeatureInstanceData (VelviNia.FeatureManager.DataClasses): one scheduled feature the client activated, with its saved custom data.
using System;

namespace VelviNia.FeatureManager.DataClasses
{
	public class ActivatedFeatureInstanceData
	{
		public ActivatedFeatureInstanceData()
		{
			FeatureData = new global::FeatureManager.FeatureScheduleInfo();
			ActivationDate = DateHelper.DefaultTime;
		}

		[JsonSerializable("fd")]
		public global::FeatureManager.FeatureScheduleInfo FeatureData { get; set; }

		[JsonSerializable("ad")]
		public DateTime ActivationDate { get; set; }

		/// <summary>
		/// The handler's data for this instance: a Hashtable as loaded, the typed object once a handler
		/// has read it (saved back through its [JsonSerializable] members).
		/// </summary>
		[JsonSerializable("icd")]
		public object InstanceCustomData { get; set; }

		public string Id
		{
			get { return FeatureData != null ? FeatureData.Id : null; }
		}
	}
}
