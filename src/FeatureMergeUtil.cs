/*
 * Reconciles two persisted running-feature states, local and other, into one decision: which side
 * to keep or merge, and which feature, if any, to end. Merge first works out whether each side is
 * running a feature. When the Ids differ, or only other is running, it checks validity through
 * FeatureManager. It may overwrite local's RunningFeature and ClientStartDate with other's. The
 * decision goes to the caller's performMerge callback, and only after that, if local was
 * overwritten, are local's timestamps refreshed.
 */
using System;
using UnityEngine;

public static class FeatureMergeUtil
{
    /// <summary>
    /// Which side's state the caller should keep; Merge is chosen when both sides run a feature and
    /// either share an Id or are both valid.
    /// </summary>
    public enum MergeResult
    {
        TakeLocal,
        TakeOther,
        Merge
    }

    /// <summary>
    /// Which side's feature should be ended; FeatureMergeResult.FeatureId carries that feature's
    /// Id, and it is left null with EndNone.
    /// </summary>
    public enum MergeEndAction
    {
        EndNone,
        EndLocal,
        EndOther
    }

    public class FeatureMergeResult
    {
        public MergeResult MergeResult;
        public MergeEndAction EndAction;
        public string FeatureId;

        public FeatureMergeResult(MergeResult result, MergeEndAction endAction, string featureId = null)
        {
            MergeResult = result;
            EndAction = endAction;
            FeatureId = featureId;
        }
    }

    public static void Merge(FeatureManager.IRunningFeaturePersistableState local, 
        FeatureManager.IRunningFeaturePersistableState other,
        Action<FeatureMergeResult> performMerge)
    {
        bool stateUpdateAfterMergeRequired = false;
        // This default holds when neither side runs a feature, and when both run invalid features
        // with different Ids.
        FeatureMergeResult result = new FeatureMergeResult(MergeResult.TakeLocal, MergeEndAction.EndNone);

        
        bool localFeatureIsRunning =
            local.RunningFeature != null &&
            local.RunningFeature.IsRunning;

        // A feature this client has already seen end counts as not running, even if other still
        // flags it as running.
        bool otherFeatureIsRunning =
            other.RunningFeature != null &&
            other.RunningFeature.IsRunning &&
            !FeatureManager.Instance.HasFeatureEndedOnClient(other.RunningFeature.Name, other.RunningFeature.Id);
        

        if (localFeatureIsRunning && otherFeatureIsRunning)
        {
            if (local.RunningFeature.Id == other.RunningFeature.Id)
            {
                result = new FeatureMergeResult(MergeResult.Merge, MergeEndAction.EndNone);
            }
            else
            {
                //both running feature are different, compare start time
                bool localFeatureIsValid = FeatureManager.Instance.IsRunningFeatureValid(local);
                bool otherFeatureIsValid = FeatureManager.Instance.IsRunningFeatureValid(other);
                if (localFeatureIsValid && otherFeatureIsValid)
                {
                    // The later start wins: if local started before other, local takes other's
                    // feature and client start date, and the result is still Merge.
                    if (local.RunningFeature.StartDate < other.RunningFeature.StartDate)
                    {
                        stateUpdateAfterMergeRequired = true;
                        local.ClientStartDate = other.ClientStartDate;
                        local.RunningFeature = other.RunningFeature;
                    }
                    result = new FeatureMergeResult(MergeResult.Merge, MergeEndAction.EndNone);
                }
                else if (localFeatureIsValid && !otherFeatureIsValid)
                {
                    //local feature still valid => other feature will be ended in the merge on other client -> nothing to do here
                    result = new FeatureMergeResult(MergeResult.TakeLocal, MergeEndAction.EndOther, other.RunningFeature.Id);
                }
                else if (!localFeatureIsValid && otherFeatureIsValid)
                {
                    // The result captures local's old Id before local is overwritten, so EndLocal
                    // names the feature being replaced.
                    result = new FeatureMergeResult(MergeResult.TakeOther, MergeEndAction.EndLocal, local.RunningFeature.Id);
                    local.ClientStartDate = other.ClientStartDate;
                    local.RunningFeature = other.RunningFeature;
                    stateUpdateAfterMergeRequired = true;
                }
                else
                {
                    Debug.LogError("During merge of features was found two outdated features with different Ids: " + 
                        local.RunningFeature.Id + " | " +  other.RunningFeature.Id + ". This should not be the case ever.");
                }
            }
            
        }
        else if (!localFeatureIsRunning && otherFeatureIsRunning)
        {
            bool otherFeatureIsValid = FeatureManager.Instance.IsRunningFeatureValid(other);
            if (otherFeatureIsValid)
            {
                local.ClientStartDate = other.ClientStartDate;
                local.RunningFeature = other.RunningFeature;
                result = new FeatureMergeResult(MergeResult.TakeOther, MergeEndAction.EndNone);
                stateUpdateAfterMergeRequired = true;
            }
            else
            {
                result = new FeatureMergeResult(MergeResult.TakeLocal, MergeEndAction.EndOther, other.RunningFeature.Id);
            }
        }
	    else if (localFeatureIsRunning && !otherFeatureIsRunning)
	    {
            result = new FeatureMergeResult(MergeResult.TakeLocal, MergeEndAction.EndNone);
	    }

        // The callback runs before the timestamp refresh, so it sees local already overwritten but
        // with timestamps not yet updated.
        performMerge(result);

        if (stateUpdateAfterMergeRequired)
        {
            FeatureManager.Instance.UpdateTimeStampsAferMerge(local);
        }
    }
}
