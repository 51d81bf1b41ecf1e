/*
 * Base for level leaderboard lists. It fetches CloudClient in Awake for subclasses and offers
 * no-op Initialize and StopFibers to override.
 */
using UnityEngine;
using System.Collections.Generic;
using VelviNia.CommandHandlers;
using VelviNia.Foundation;

public class LevelScoreListBase : MonoBehaviour
{
    public List<GameFlow.LevelType> leaderboardTypeTags;
    protected CloudClient cloudClient;

    private void Awake()
    {
        cloudClient = ManagerRepository.Get<CloudClient>();
    }

    public virtual void Initialize(int levelId)
    {
    }

    public virtual void StopFibers()
    {
    }
}
