// Replacement for the maker's feature handler base (VelviNia.FeatureManager): what every feature-type manager shares (its activated feature, time left, custom data, update event).
using System;
using VelviNia.FeatureManager.DataClasses;
using VelviNia.FeatureManager.Interfaces;

namespace VelviNia.FeatureManager
{
	public abstract class FeatureTypeHandlerBase : IFeatureTypeHandler
	{
		/// <summary>
		/// Registers the handler with FeatureManager.Instance; it is activated on the next UpdateFeatureLists.
		/// </summary>
		protected FeatureTypeHandlerBase(string featureType)
		{
			FeatureType = featureType;
			global::FeatureManager.Instance.RegisterFeatureHandler(this);
		}

		public string FeatureType { get; private set; }

		/// <summary>
		/// Raised when this handler's feature is activated or deactivated.
		/// </summary>
		public event Action OnFeatureUpdated;

		public ActivatedFeatureInstanceData GetActivatedFeature()
		{
			return global::FeatureManager.Instance.GetActivatedFeature(FeatureType);
		}

		public bool HasActiveFeature()
		{
			return GetActivatedFeature() != null;
		}

		/// <summary>
		/// Whole seconds until the activated feature ends; 0 when none or ended.
		/// </summary>
		public int SecondsLeft
		{
			get
			{
				ActivatedFeatureInstanceData data = GetActivatedFeature();
				return data != null ? global::FeatureManager.SecondsLeft(data.FeatureData) : 0;
			}
		}

		/// <summary>
		/// The activated feature's instance data as TInstance (made on first use and saved with the
		/// feature state); null when no feature is activated. TMeta and TType name the feature's meta and
		/// type data classes.
		/// </summary>
		public TInstance GetFeatureInstanceCustomData<TInstance, TMeta, TType>() where TInstance : class, new()
		{
			ActivatedFeatureInstanceData data = GetActivatedFeature();
			if (data == null)
			{
				return null;
			}
			TInstance typed = data.InstanceCustomData as TInstance;
			if (typed == null)
			{
				System.Collections.Hashtable saved = data.InstanceCustomData as System.Collections.Hashtable;
				typed = saved != null ? JsonSerializer.HashtableToObject<TInstance>(saved) : new TInstance();
				data.InstanceCustomData = typed;
			}
			return typed;
		}

		/// <summary>
		/// Saves the feature manager state (activated features with their custom data).
		/// </summary>
		public void SaveFeatureState()
		{
			global::FeatureManager.Instance.Save();
		}

		public virtual void FadeToBlack()
		{
		}

		public virtual bool CanActivateFeature(global::FeatureManager.FeatureScheduleInfo feature)
		{
			return true;
		}

		public virtual void OnFeatureActivated(ActivatedFeatureInstanceData data)
		{
			RaiseFeatureUpdated();
		}

		public virtual void OnFeatureDeactivated(ActivatedFeatureInstanceData data)
		{
			RaiseFeatureUpdated();
		}

		protected void RaiseFeatureUpdated()
		{
			if (OnFeatureUpdated != null)
			{
				OnFeatureUpdated();
			}
		}
	}
}
