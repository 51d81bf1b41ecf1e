// Replacement for the maker's gate library (Synetro.Gates): the gates of the main map (groups of quest levels that hold back the next levels).
using System;
using System.Collections.Generic;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;

/// <summary>
/// A gate is an entry of the main database with gate metadata. The player is on a gate when it
/// is the farthest unlocked entry. It opens (counts as completed) through UnlockGate, which
/// UpdateGate calls once all the gate's quest levels are completed or enough friends sent keys.
/// </summary>
public class GateManager
{
	readonly Func<PersistableState> getState;

	readonly Action save;

	PersistableState localState;

	public GateManager(Func<PersistableState> getState = null, Action save = null)
	{
		this.getState = getState;
		this.save = save;
	}

	/// <summary>
	/// Keys from different friends that open a gate.
	/// </summary>
	public int KeysRequired { get; set; } = 3;

	public event Action<LevelProxy> GateUnlocked;

	public PersistableState State
	{
		get
		{
			PersistableState state = getState != null ? getState() : null;
			if (state != null)
			{
				return state;
			}
			return localState ?? (localState = new PersistableState());
		}
	}

	public LevelProxy GetCurrentGate()
	{
		LevelProxy farthest = MainProgressionManager.Instance.GetFarthestUnlockedLevelProxy();
		if (farthest.IsValid && farthest.IsGate() && !farthest.IsCompleted)
		{
			return farthest;
		}
		return LevelProxy.Invalid;
	}

	public bool PlayerOnGate
	{
		get { return GetCurrentGate().IsValid; }
	}

	public bool IsUserAlreadyAGateKeyGiver(string facebookId)
	{
		return State.KeyGivers.Contains(facebookId);
	}

	/// <summary>
	/// Opens the current gate when all its quest levels are completed or enough keys arrived.
	/// </summary>
	public void UpdateGate()
	{
		LevelProxy gate = GetCurrentGate();
		if (!gate.IsValid)
		{
			return;
		}
		if (gate.RootDatabase.GetGateProgress(gate) >= 1.0 || State.KeyGivers.Count >= KeysRequired)
		{
			UnlockGate();
		}
	}

	/// <summary>
	/// Opens the current gate: it counts as completed and the next level unlocks.
	/// </summary>
	public void UnlockGate()
	{
		LevelProxy gate = GetCurrentGate();
		if (!gate.IsValid)
		{
			return;
		}
		GateMetaData meta = (GateMetaData)gate.LevelMetaData;
		if (!State.UnlockedGates.Contains(meta.gateIndex))
		{
			State.UnlockedGates.Add(meta.gateIndex);
		}
		State.KeyGivers.Clear();
		gate.SaveResult(0, 1);
		Save();
		if (GateUnlocked != null)
		{
			GateUnlocked(gate);
		}
	}

	void Save()
	{
		if (save != null)
		{
			save();
		}
	}

	public class PersistableState
	{
		public PersistableState()
		{
			KeyGivers = new List<string>();
			UnlockedGates = new List<int>();
		}

		[JsonSerializable("kg", typeof(string))]
		public List<string> KeyGivers { get; set; }

		[JsonSerializable("ug", typeof(int))]
		public List<int> UnlockedGates { get; set; }

		public bool DataEqual(PersistableState other)
		{
			return other != null && SameSet(KeyGivers, other.KeyGivers) && SameSet(UnlockedGates, other.UnlockedGates);
		}

		static bool SameSet<T>(List<T> a, List<T> b)
		{
			a = a ?? new List<T>();
			b = b ?? new List<T>();
			return a.Count == b.Count && a.TrueForAll(b.Contains);
		}

		public void MergeFromOther(PersistableState other, PersistableState oldOther)
		{
			if (other == null)
			{
				return;
			}
			foreach (string giver in other.KeyGivers ?? new List<string>())
			{
				if (!KeyGivers.Contains(giver))
				{
					KeyGivers.Add(giver);
				}
			}
			foreach (int gate in other.UnlockedGates ?? new List<int>())
			{
				if (!UnlockedGates.Contains(gate))
				{
					UnlockedGates.Add(gate);
				}
			}
		}
	}
}
