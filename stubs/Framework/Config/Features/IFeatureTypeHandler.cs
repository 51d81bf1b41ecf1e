// Replacement for the maker's feature handler contract (VelviNia.FeatureManager.Interfaces): a manager that runs one feature type.
using VelviNia.FeatureManager.DataClasses;

namespace VelviNia.FeatureManager.Interfaces
{
	public interface IFeatureTypeHandler
	{
		/// <summary>
		/// The schedule "type" this handler runs.
		/// </summary>
		string FeatureType { get; }

		/// <summary>
		/// Called before a screen transition re-reads the feature lists.
		/// </summary>
		void FadeToBlack();

		/// <summary>
		/// Whether a scheduled feature of this type may be activated now (e.g. the player's level).
		/// </summary>
		bool CanActivateFeature(global::FeatureManager.FeatureScheduleInfo feature);

		void OnFeatureActivated(ActivatedFeatureInstanceData data);

		void OnFeatureDeactivated(ActivatedFeatureInstanceData data);
	}
}
