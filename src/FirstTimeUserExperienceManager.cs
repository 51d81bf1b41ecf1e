using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;

/// <summary>
/// The first-time experience: a new player goes straight into the first level (with the basket
/// intro) and then sees the map walk over the first level dots. IsRunning holds from the start
/// of a session with nothing unlocked until the map has shown that walk.
/// </summary>
public class FirstTimeUserExperienceManager
{
    public bool IsRunning { get; set; }

    public FirstTimeUserExperienceManager(bool isNewPlayer)
    {
        IsRunning = isNewPlayer;
    }

    /// <summary>
    /// Starts the first level with no level start screen and no boosters.
    /// </summary>
    public void Run()
    {
        IsRunning = true;

        LevelProxy levelProxy = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>("Main").GetLevel(0);
        GameFlow.StartNewGameFlow(new GameFlow.NormalGameFlowData()
        {
            levelProxy = levelProxy,
            titleText = string.Format(L.Get("Level {0}"), levelProxy.DisplayName),
            numberOfStars = levelProxy.Stars,
            previousPoints = levelProxy.Points,
            levelType = GameFlow.LevelType.Normal,
            boosters = new List<StartBoosterType>(),
            skipLevelStartupView = true,
        }, null);
    }

    /// <summary>
    /// The first-play walk on the map: from the first dot over the next ones while the camera pans
    /// to cameraFocusLevelIndex and back. Dots the map has not streamed in yet are left out.
    /// </summary>
    public IEnumerator RunMapLevelsAnimation(int cameraFocusLevelIndex, float cameraFocusSpeed, float squeakSpeed)
    {
        MapView mapView = UIViewManager.Instance.FindView<MapView>();
        if (mapView == null)
        {
            yield break;
        }

        Transform root = mapView.ScrollPanel.ScrollRoot;
        var dots = new List<Vector2>();
        for (int i = 0; i <= cameraFocusLevelIndex; i++)
        {
            Vector3 position;
            if (mapView.mapStreamer.TryGetDotPosition(i, out position))
            {
                Vector3 local = root.InverseTransformPoint(position);
                dots.Add(new Vector2(local.x, local.y));
            }
        }

        if (dots.Count == 0)
        {
            yield break;
        }

        FirstPlayAnimation prefab = Resources.Load<FirstPlayAnimation>("FirstPlayAnimation");
        if (prefab == null)
        {
            yield break;
        }

        FirstPlayAnimation animation = Object.Instantiate(prefab);
        animation.transform.SetParent(root, false);
        animation.gameObject.SetActive(true);
        yield return animation.StartAnimation(dots, cameraFocusLevelIndex, cameraFocusSpeed, squeakSpeed);
        Object.Destroy(animation.gameObject);
    }
}
