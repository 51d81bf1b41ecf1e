/*
 * Picks and spawns the prefab for each map dot. Indexes with no level stub spawn nothing, gate
 * levels get the gate prefab, and every other level gets the plain dot prefab.
 */
using VelviNia.MapStreaming;
using VelviNia.PuzzleGame.MainLevels;
using UnityEngine;

public class MapBuilder : MapBuilderBase
{
    [Header("Map Builder Valvavan")]
    public GameObject dotPrefab;

    public GameObject gatePrefab;

    public MainLevelDatabase database;

    protected override bool ConfigureMapInstantiatorForDot(MapInstantiator mapInstantiator, int dotIndex, MapSettings settings, LevelDatabase levelDatabase)
    {
        int count = database.LevelStubs.Count;
        // With 120 stubs, dot indexes 0 to 119 spawn and index 120 returns false without creating
        // anything.
        if (dotIndex >= count)
        {
            return false;
        }

        GameObject prefab = dotPrefab;
        if (database.GetLevel(dotIndex).LevelMetaData is GateMetaData)
        {
            prefab = gatePrefab;
        }

        mapInstantiator.Prefab = prefab;
        mapInstantiator.CreateInstance();
        // The spawned prefab must carry a MapDot component, which is then told its level index.
        mapInstantiator.GetInstance<MapDot>().LevelId = dotIndex;
        return true;
    }
}
