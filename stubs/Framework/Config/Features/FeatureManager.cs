// Replacement for the maker's FeatureManager: the schedule of timed features (read from the configuration's "FeatureSchedule" section and from the server), features started and ended on this client, and the handlers that run feature types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Synetro;
using VelviNia.FeatureManager;
using VelviNia.FeatureManager.DataClasses;
using VelviNia.FeatureManager.Interfaces;

public partial class FeatureManager
{
	public const string ScheduleSection = "FeatureSchedule";

	private static FeatureManager instance;

	private readonly Func<FeatureManagerPersistableState> stateGetter;
	private readonly Action saveState;
	private readonly FeatureManagerPersistableState localState = new FeatureManagerPersistableState();
	private readonly List<Func<IRunningFeaturePersistableState>> persistableStateRetrievers = new List<Func<IRunningFeaturePersistableState>>();
	private List<FeatureScheduleInfoDTO> serverSchedule = new List<FeatureScheduleInfoDTO>();

	/// <summary>
	/// stateGetter/saveState reach the saved state in the user settings; without them the state is
	/// kept in memory. The new manager becomes Instance.
	/// </summary>
	public FeatureManager(IFeatureManagerProvider provider, Func<FeatureManagerPersistableState> stateGetter, Action saveState)
	{
		Provider = provider;
		this.stateGetter = stateGetter;
		this.saveState = saveState;
		FeatureHandlers = new List<IFeatureTypeHandler>();
		instance = this;
	}

	/// <summary>
	/// The last manager created; one with in-memory state is made when none exists.
	/// </summary>
	public static FeatureManager Instance
	{
		get
		{
			if (instance == null)
			{
				new FeatureManager(null, null, null);
			}
			return instance;
		}
	}

	public IFeatureManagerProvider Provider { get; private set; }

	public List<IFeatureTypeHandler> FeatureHandlers { get; private set; }

	/// <summary>
	/// Server time (unix seconds) of the last schedule received from the server; 0 when none.
	/// </summary>
	public long LastServerTime { get; private set; }

	internal DateTime LastServerTimeReceivedAt { get; private set; }

	public event Action OnReceivedFeaturesFromServer;

	public event Action<ActivatedFeatureInstanceData> OnFeatureActivated;

	public event Action<ActivatedFeatureInstanceData> OnFeatureDeactivated;

	public FeatureManagerPersistableState State
	{
		get
		{
			FeatureManagerPersistableState state = stateGetter != null ? stateGetter() : null;
			return state ?? localState;
		}
	}

	public void Save()
	{
		if (saveState != null)
		{
			saveState();
		}
	}

	public static T GetFeatureHandler<T>() where T : class
	{
		foreach (IFeatureTypeHandler handler in Instance.FeatureHandlers)
		{
			T typed = handler as T;
			if (typed != null)
			{
				return typed;
			}
		}
		return null;
	}

	public void RegisterFeatureHandler(IFeatureTypeHandler handler)
	{
		if (!FeatureHandlers.Contains(handler))
		{
			FeatureHandlers.Add(handler);
		}
	}

	public void RegisterFeaturePersistableStataRetriever(Func<IRunningFeaturePersistableState> retriever)
	{
		persistableStateRetrievers.Add(retriever);
	}

	#region Schedule

	/// <summary>
	/// Asks the server of the registered CloudClient for this player's upcoming features, sending the
	/// provider's targeting parameters and install network, and keeps its answer and time. Without a
	/// client, or when the request fails, the last answer stays.
	/// </summary>
	private void RequestFeaturesFromServer()
	{
		CloudClient cloudClient = VelviNia.Foundation.ManagerRepository.Get<CloudClient>();
		if (cloudClient == null || Provider == null)
		{
			return;
		}
		Hashtable targeting = Provider.AdditionalTargetingParameters != null ? new Hashtable(Provider.AdditionalTargetingParameters) : new Hashtable();
		com.adjust.sdk.AdjustAttribution attribution = Provider.GetAdjustAttribution;
		if (attribution != null)
		{
			targeting["network"] = attribution.network;
		}
		Hashtable answer;
		if (cloudClient.Cloud.Call("features/get", targeting, out answer) != null)
		{
			return;
		}
		LastServerTime = (long)(double)answer["time"];
		LastServerTimeReceivedAt = DateTime.UtcNow;
		serverSchedule = new List<FeatureScheduleInfoDTO>();
		foreach (Hashtable entry in (ArrayList)answer["upcoming"])
		{
			FeatureScheduleInfoDTO feature = JsonSerializer.HashtableToObject<FeatureScheduleInfoDTO>(entry);
			feature.ServerTime = LastServerTime;
			feature.RawMetaData = entry["meta"] as Hashtable;
			serverSchedule.Add(feature);
		}
	}

	/// <summary>
	/// Asks the server for its schedule, re-reads the whole schedule, activates scheduled features for handlers that have none active, raises
	/// OnReceivedFeaturesFromServer, then calls onDone.
	/// </summary>
	public void UpdateFeatureLists(Action onDone)
	{
		RequestFeaturesFromServer();
		List<FeatureScheduleInfo> active = GetAllActiveFeatures();
		foreach (IFeatureTypeHandler handler in FeatureHandlers.ToArray())
		{
			if (GetActivatedFeature(handler.FeatureType) != null)
			{
				continue;
			}
			FeatureScheduleInfo feature = active.Find(f => f.Type == handler.FeatureType);
			if (feature != null && handler.CanActivateFeature(feature))
			{
				ActivateFeature(handler, feature);
			}
		}
		if (OnReceivedFeaturesFromServer != null)
		{
			OnReceivedFeaturesFromServer();
		}
		if (onDone != null)
		{
			onDone();
		}
	}

	/// <summary>
	/// Every scheduled feature whose time window holds now and that has not been ended on this client.
	/// </summary>
	public List<FeatureScheduleInfo> GetAllActiveFeatures()
	{
		DateTime now = StabilizedTime.UtcNow;
		List<FeatureScheduleInfo> result = new List<FeatureScheduleInfo>();
		foreach (FeatureScheduleInfo feature in GetSchedule(now))
		{
			if (feature.StartDate <= now && now < feature.EndDate && !HasFeatureEndedOnClient(feature.Name, feature.Id))
			{
				result.Add(feature);
			}
		}
		return result;
	}

	private List<FeatureScheduleInfo> GetSchedule(DateTime now)
	{
		List<FeatureScheduleInfo> schedule = new List<FeatureScheduleInfo>();
		ArrayList configured = ConfigurationManagerBase.Current != null ? ConfigurationManagerBase.Current.GetSection(ScheduleSection) as ArrayList : null;
		if (configured != null)
		{
			foreach (object entry in configured)
			{
				Hashtable table = entry as Hashtable;
				if (table == null)
				{
					continue;
				}
				FeatureScheduleInfoDTO dto = JsonSerializer.HashtableToObject<FeatureScheduleInfoDTO>(table);
				dto.RawMetaData = table["meta"] as Hashtable;
				schedule.Add(dto.ToScheduleInfo(now));
			}
		}
		foreach (FeatureScheduleInfoDTO dto in serverSchedule)
		{
			schedule.Add(dto.ToScheduleInfo(now));
		}
		return schedule;
	}

	private FeatureScheduleInfo FindActive(string name)
	{
		return GetAllActiveFeatures().Find(f => f.Name == name);
	}

	#endregion

	#region Features run through a persistable state (started and ended by name)

	private IRunningFeaturePersistableState FindState(string name)
	{
		foreach (Func<IRunningFeaturePersistableState> retriever in persistableStateRetrievers)
		{
			IRunningFeaturePersistableState state = retriever();
			if (state != null && state.GetFeatureName() == name)
			{
				return state;
			}
		}
		return null;
	}

	/// <summary>
	/// A feature of that name is scheduled now, not ended here, and not already running here.
	/// </summary>
	public bool ShouldStart(string name)
	{
		FeatureScheduleInfo feature = FindActive(name);
		if (feature == null)
		{
			return false;
		}
		IRunningFeaturePersistableState state = FindState(name);
		return state == null || !IsFeatureActiveOnClient(state);
	}

	/// <summary>
	/// Copies the scheduled feature into the running state of that name and saves it.
	/// </summary>
	public void StartFeature(string name)
	{
		FeatureScheduleInfo feature = FindActive(name);
		IRunningFeaturePersistableState state = FindState(name);
		if (feature == null || state == null)
		{
			return;
		}
		state.RunningFeature = feature;
		state.ClientStartDate = StabilizedTime.UtcNow;
		state.Save();
	}

	/// <summary>
	/// Running, and its end time has passed.
	/// </summary>
	public bool ShouldEnd(IRunningFeaturePersistableState state)
	{
		return IsFeatureActiveOnClient(state) && IsFeatureEnded(state.RunningFeature);
	}

	/// <summary>
	/// Records the running instance of that name as ended here, clears the running state and saves;
	/// an activated handler feature of that name is deactivated.
	/// </summary>
	public void EndFeature(string name)
	{
		IRunningFeaturePersistableState state = FindState(name);
		if (state != null && IsFeatureActiveOnClient(state))
		{
			MarkEnded(name, state.RunningFeature.Id);
			state.RunningFeature = new FeatureScheduleInfo();
			state.Save();
		}
		foreach (ActivatedFeatureInstanceData data in State.ActivatedFeatures.ToArray())
		{
			if (data.FeatureData.Name == name)
			{
				Deactivate(data);
			}
		}
	}

	public bool IsFeatureActiveOnClient(string name)
	{
		IRunningFeaturePersistableState state = FindState(name);
		if (state != null && IsFeatureActiveOnClient(state))
		{
			return true;
		}
		return State.ActivatedFeatures.Exists(a => a.FeatureData.Name == name);
	}

	public bool IsFeatureActiveOnClient(IRunningFeaturePersistableState state)
	{
		return state != null && state.RunningFeature != null && state.RunningFeature.IsRunning;
	}

	public bool IsFeatureStarted(FeatureScheduleInfo feature)
	{
		return feature != null && feature.IsRunning && feature.StartDate <= StabilizedTime.UtcNow;
	}

	public bool IsFeatureEnded(FeatureScheduleInfo feature)
	{
		return feature != null && feature.IsRunning && feature.EndDate <= StabilizedTime.UtcNow;
	}

	/// <summary>
	/// Whole seconds until the running (else activated, else scheduled) feature of that name ends; 0 when none.
	/// </summary>
	public int SecondsLeftToEnd(string name)
	{
		IRunningFeaturePersistableState state = FindState(name);
		FeatureScheduleInfo feature = state != null && IsFeatureActiveOnClient(state) ? state.RunningFeature : null;
		if (feature == null)
		{
			ActivatedFeatureInstanceData data = State.ActivatedFeatures.Find(a => a.FeatureData.Name == name);
			feature = data != null ? data.FeatureData : FindActive(name);
		}
		return SecondsLeft(feature);
	}

	public static int SecondsLeft(FeatureScheduleInfo feature)
	{
		if (feature == null || !feature.IsRunning)
		{
			return 0;
		}
		double seconds = (feature.EndDate - StabilizedTime.UtcNow).TotalSeconds;
		return seconds > 0 ? (int)Math.Min(int.MaxValue, Math.Ceiling(seconds)) : 0;
	}

	public bool HasFeatureEndedOnClient(string name, string id)
	{
		return State.EndedFeatures.Contains(FeatureManagerPersistableState.EndedKey(name, id));
	}

	/// <summary>
	/// Running, not past its end, and not ended on this client.
	/// </summary>
	public bool IsRunningFeatureValid(IRunningFeaturePersistableState state)
	{
		return IsFeatureActiveOnClient(state)
			&& !IsFeatureEnded(state.RunningFeature)
			&& !HasFeatureEndedOnClient(state.RunningFeature.Name, state.RunningFeature.Id);
	}

	/// <summary>
	/// After a merge adopted another device's running feature: a start date never set on the client
	/// becomes the feature's own start.
	/// </summary>
	public void UpdateTimeStampsAferMerge(IRunningFeaturePersistableState state)
	{
		if (state != null && state.RunningFeature != null && state.ClientStartDate == DateHelper.DefaultTime)
		{
			state.ClientStartDate = state.RunningFeature.StartDate;
		}
	}

	private void MarkEnded(string name, string id)
	{
		string key = FeatureManagerPersistableState.EndedKey(name, id);
		if (!State.EndedFeatures.Contains(key))
		{
			State.EndedFeatures.Add(key);
			Save();
		}
	}

	#endregion

	#region Features run through a handler (activated by type)

	public ActivatedFeatureInstanceData GetActivatedFeature(string featureType)
	{
		return State.ActivatedFeatures.Find(a => a.FeatureData.Type == featureType);
	}

	private void ActivateFeature(IFeatureTypeHandler handler, FeatureScheduleInfo feature)
	{
		ActivatedFeatureInstanceData data = new ActivatedFeatureInstanceData
		{
			FeatureData = feature,
			ActivationDate = StabilizedTime.UtcNow
		};
		State.ActivatedFeatures.Add(data);
		Save();
		handler.OnFeatureActivated(data);
		if (OnFeatureActivated != null)
		{
			OnFeatureActivated(data);
		}
	}

	/// <summary>
	/// Ends the handler's activated feature: it is recorded as ended here and removed.
	/// </summary>
	public void DeactivateFeature(IFeatureTypeHandler handler)
	{
		ActivatedFeatureInstanceData data = GetActivatedFeature(handler.FeatureType);
		if (data != null)
		{
			Deactivate(data);
		}
	}

	private void Deactivate(ActivatedFeatureInstanceData data)
	{
		State.ActivatedFeatures.Remove(data);
		MarkEnded(data.FeatureData.Name, data.Id);
		Save();
		IFeatureTypeHandler handler = FeatureHandlers.Find(h => h.FeatureType == data.FeatureData.Type);
		if (handler != null)
		{
			handler.OnFeatureDeactivated(data);
		}
		if (OnFeatureDeactivated != null)
		{
			OnFeatureDeactivated(data);
		}
	}

	#endregion
}
