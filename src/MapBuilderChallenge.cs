/*
 * Fills challenge map slots. For each dot index it picks a prefab by the type of the level entry,
 * instantiates it and gives the new dot its id.
 */
using UnityEngine;
using System.Collections.Generic;
using Synetro;

public class MapBuilderChallenge : MapBuilderBase
{
    [Header("Map Builder Bee Brilliant Social Challenge")]
    [SerializeField]
    private List<ChallengeLevelDot> mapDotPrefabs = new List<ChallengeLevelDot>();

    public int FarthestUnlockedLevel = 1;

    protected override bool ConfigureMapInstantiatorForDot(MapInstantiator mapInstantiator, int dotIndex, MapSettings settings)
    {
        if (dotIndex >= Database.ChallengeLevels.EditorGetLevels().Count)
        {
            return false;
        }

        LevelCollectionEntry level = settings.levelDatabase.EditorGetLevels()[dotIndex];

        // Group levels use the first prefab and reward levels use the second.
        int prefabIndex = -1;
        if (level is LevelGroupAsset)
        {
            prefabIndex = 0;
        }
        else if (level is RewardLevelAsset)
        {
            prefabIndex = 1;
        }

        mapInstantiator.Prefab = mapDotPrefabs[prefabIndex].gameObject;
        mapInstantiator.CreateInstance();

        // The dot id comes from a proxy whose path into the challenge level database is just
        // dotIndex.
        LevelProxy proxy = new LevelProxy(Database.ChallengeLevels, new[] { dotIndex });
        ChallengeLevelDot mapDot = mapInstantiator.GetInstance<ChallengeLevelDot>();
        mapDot.DotId = proxy.Index;
        return true;
    }
}
