using UnityEngine;

/// <summary>
/// Builds the mastery challenge's map: one MasteryChallengeBusyBeeLevelDot for each level of the
/// running challenge's set.
/// </summary>
public class MapBuilderMasteryChallenge : MapBuilderBase
{
    [SerializeField]
    private MasteryChallengeBusyBeeLevelDot dotPrefab;

    protected override bool ConfigureMapInstantiatorForDot(MapInstantiator mapInstantiator, int dotIndex, MapSettings settings)
    {
        // The map ends after the set's last level.
        if (dotIndex >= MasteryChallengeManager.Instance.GetActiveLevelsCount)
        {
            return false;
        }

        mapInstantiator.Prefab = dotPrefab.gameObject;
        mapInstantiator.CreateInstance();
        mapInstantiator.GetInstance<MasteryChallengeBusyBeeLevelDot>().LevelId = dotIndex;
        return true;
    }
}
