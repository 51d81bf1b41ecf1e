using System;
using System.Collections.Generic;

/// <summary>
/// Running counts of the player's play, kept with the private user settings (key "st").
/// </summary>
public class GameStatistics
{
    public class PersistableState
    {
        public PersistableState()
        {
            Counters = new Dictionary<string, int>();
        }

        [JsonSerializable("c", typeof(int))]
        public Dictionary<string, int> Counters { get; set; }

        /// <summary>
        /// Counts only grow, so the larger of the two sides is kept for each name.
        /// </summary>
        public void MergeOtherIntoThis(PersistableState other, PersistableState old)
        {
            if (other == null || other.Counters == null)
            {
                return;
            }

            foreach (KeyValuePair<string, int> entry in other.Counters)
            {
                int value;
                Counters.TryGetValue(entry.Key, out value);
                Counters[entry.Key] = Math.Max(value, entry.Value);
            }
        }

        public bool DataEqual(PersistableState other)
        {
            if (Counters.Count != other.Counters.Count)
            {
                return false;
            }

            foreach (KeyValuePair<string, int> entry in other.Counters)
            {
                int value;
                if (!Counters.TryGetValue(entry.Key, out value) || value != entry.Value)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
