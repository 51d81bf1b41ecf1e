using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MissionDefinition
{
    public enum ThresholdType
    {
        /// <summary>
        /// thresholds events (using >= compare). Progress to next events just increments value by 1
        /// example:
        ///   threshold = 5
        ///   Events: Jump(0), Jump(1), Jump(2), Jump(3), Jump(4), Jump(5), Jump(6), Jump(7)... etc
        /// </summary>
        NumberOfEvents,
        
        /// <summary>
        /// thresholds accumulated value, meaning progression adds the event's value, resulting in value thresholds over a number of events
        /// example:
        ///   threshold = 15
        ///   Events: Jump(5), Jump(4), Jump(3), Jump(2), Jump(1)
        /// </summary>
        ValueAccumulatedInEvents,
        
        /// <summary>
        /// thresholds single events (using >= compare), meaning progression is the single event's value, resulting in value thresholds from single events
        /// example:
        ///   threshold = 5
        ///   Events: Jump(1), Jump(5), Jump(9), Jump(4), Jump(2)... etc
        /// </summary>
        ValueInSingleEvent,
        
        /// <summary>
        /// thresholds single events (using == compare), meaning progression is the single event's value, resulting in value thresholds ... exact!
        /// example:
        ///   threshold = "4 Swipes in one game"
        ///   Events: Swipe(2), Swipe(1), Swipe(2), Swipe(4 -> OK complete)
        /// </summary>
        ValueInSingleEventExact
    }
    
    public string id  = string.Empty;
    public string titleKey  = string.Empty;
    public string descriptionKey  = string.Empty;
    public string descriptionPostKey  = string.Empty;
    
    /// <summary>
    /// objective is compared with the integer value of the event type. objectiveThreshold is
    /// checked as thresholdType describes.
    /// </summary>
    public int objective;
    public int objectiveThreshold;
    public ThresholdType thresholdType;
    /// <summary>
    /// When set, unfinished progress is cleared at the start of each game session.
    /// </summary>
    public bool withinSameGame;
    /// <summary>
    /// When set, events only count while the level session is in the Playing state.
    /// </summary>
    public bool onlyWhenPlaying;
    
    /// <summary>
    /// Gets the mission title formatted with the threshold value.
    /// </summary>
    public string FormattedTitle
    {
        get
        {
            string title = L.Get(titleKey);
            // The localized text's {0} placeholder receives the formatted threshold.
            return string.Format(title, L.FormatNumber(objectiveThreshold));
        }
    }

    /// <summary>
    /// Gets the mission description formatted with the threshold value.
    /// </summary>
    public string FormattedDescription
    {
        get
        {
            string description = L.Get(descriptionKey);
            return string.Format(description, L.FormatNumber(objectiveThreshold));
        }
    }
}

public class MissionDatabase : ScriptableObject
{
    public List<MissionDefinition> missions = new List<MissionDefinition>();

    /// <summary>
    /// Linear search that returns the first mission with the id, or null if none matches.
    /// </summary>
    public MissionDefinition Get(string id)
    {
        for (int i = 0; i < missions.Count; i++)
        {
            MissionDefinition m = missions[i];
            if (m.id == id)
            {
                return m;
            }
        }
        return null;
    }

    /// <summary>
    /// One more than the highest numeric id, ignoring non-numeric ids. For example, ids "3", "7"
    /// and "x" give "8", and an empty list gives "1".
    /// </summary>
    private string FindNextID()
    {
        int highest = 0;
        foreach (MissionDefinition mission in missions)
        {
            int id;
            if (int.TryParse(mission.id, out id))
            {
                highest = Mathf.Max(highest, id);
            }
        }
        highest++;
        return highest.ToString();
    }
}
