// Replacement for the maker's FeatureManagerPersistableState: the saved part of the feature manager (activated features, features ended on this client).
using System.Collections.Generic;
using VelviNia.FeatureManager.DataClasses;

namespace VelviNia.FeatureManager
{
	public class FeatureManagerPersistableState
	{
		public FeatureManagerPersistableState()
		{
			ActivatedFeatures = new List<ActivatedFeatureInstanceData>();
			EndedFeatures = new List<string>();
		}

		[JsonSerializable("af", typeof(ActivatedFeatureInstanceData))]
		public List<ActivatedFeatureInstanceData> ActivatedFeatures { get; set; }

		/// <summary>
		/// "name|id" of every feature instance ended on this client.
		/// </summary>
		[JsonSerializable("ef", typeof(string))]
		public List<string> EndedFeatures { get; set; }

		public static string EndedKey(string name, string id)
		{
			return name + "|" + id;
		}

		/// <summary>
		/// Takes the other device's ended features, and its activated features that are neither active
		/// here (same id) nor ended here.
		/// </summary>
		public void MergeFromOther(FeatureManagerPersistableState other)
		{
			if (other == null)
			{
				return;
			}
			foreach (string ended in other.EndedFeatures)
			{
				if (!EndedFeatures.Contains(ended))
				{
					EndedFeatures.Add(ended);
				}
			}
			ActivatedFeatures.RemoveAll(a => EndedFeatures.Contains(EndedKey(a.FeatureData.Name, a.Id)));
			foreach (ActivatedFeatureInstanceData activated in other.ActivatedFeatures)
			{
				bool known = ActivatedFeatures.Exists(a => a.Id == activated.Id || a.FeatureData.Type == activated.FeatureData.Type);
				if (!known && !EndedFeatures.Contains(EndedKey(activated.FeatureData.Name, activated.Id)))
				{
					ActivatedFeatures.Add(activated);
				}
			}
		}

		public bool DataEqual(FeatureManagerPersistableState other)
		{
			if (other == null || other.EndedFeatures.Count != EndedFeatures.Count || other.ActivatedFeatures.Count != ActivatedFeatures.Count)
			{
				return false;
			}
			foreach (string ended in EndedFeatures)
			{
				if (!other.EndedFeatures.Contains(ended))
				{
					return false;
				}
			}
			foreach (ActivatedFeatureInstanceData activated in ActivatedFeatures)
			{
				if (!other.ActivatedFeatures.Exists(a => a.FeatureData.Equals(activated.FeatureData)))
				{
					return false;
				}
			}
			return true;
		}
	}
}
