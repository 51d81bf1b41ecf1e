/*
 * Plays a one-time intro in which a spine character runs along a spline through a list of level
 * dots while the map camera pans. StartAnimation blocks UI input, builds the spline, runs
 * MoveAnimation and PanCamera in parallel, and restores input once both end. MoveAnimation raises
 * OnLevelDotReached as each dot is passed. PanCamera raises OnCompleted and later sets the shared
 * completed flag that stops the movement loop.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FirstPlayAnimation : MonoBehaviour {
    [SerializeField] private Transform root;
    [SerializeField] private SkeletonAnimation squeakSpine;
    [SerializeField] private AnimationCurve curve;

    [SerializeField] private Transform levelProxyDropSource;

    private Spline2 spline;
    private List<Vector2> waypoints;

    private bool completed;

    public static event Action<int, Transform> OnLevelDotReached;
    public static event Action OnCompleted;


    float timeScale1Speed = 0.125f;
    float squeakSpeed = 0.125f;

    int cameraFocusLevelIndex = 12;
    float cameraFocusSpeed = 7;

    void OnEnable()
    {
        root.gameObject.SetActive(false);
        squeakSpine.gameObject.SetActive(false);
    }

    void SetSkeletonTimeScale() {
        // With timeScale1Speed at 0.125 the skeleton plays at 8 times squeakSpeed, so squeakSpeed
        // 0.125 gives normal speed 1 and 0.25 gives 2.
        squeakSpine.timeScale = (1f / timeScale1Speed) * squeakSpeed;
    }

    public IEnumerator StartAnimation(List<Vector2> dots, int cameraFocusLevelIndex, float cameraFocusSpeed, float squeakSpeed)
    {
        UICamera.DisableInput();

        root.gameObject.SetActive(true);
        squeakSpine.gameObject.SetActive(true);

        completed = false;

        waypoints = new List<Vector2>(dots);
        this.cameraFocusLevelIndex = cameraFocusLevelIndex;
        this.cameraFocusSpeed = cameraFocusSpeed;
        this.squeakSpeed = squeakSpeed;

        // Must come after squeakSpeed is assigned, since the time scale is derived from it.
        SetSkeletonTimeScale();

        spline = new Spline2();
        spline.Nodes.AddRange(dots);
        transform.localPosition = dots[0];

        Database.Sounds.squeakLevelDots.Play();

        yield return FiberHelper.Wait(0.1f);

        yield return FiberHelper.RunParallel(MoveAnimation(), PanCamera());

        UICamera.EnableInput();
    }

    private IEnumerator MoveAnimation()
    {
        int levelDot = 0;
        float progress = 0;
        // The first target is the start dot itself, so arrival events are numbered from 1.
        Vector2? targetWaypoint = waypoints[0];

        while (targetWaypoint.HasValue && !completed)
        {
            transform.localPosition = GetTargetPosition(progress);
            progress += Time.deltaTime * squeakSpeed;

            // Arrival is tested on height only: a dot counts as reached once the position is at or
            // above its y, whatever the x.
            if (transform.localPosition.y >= targetWaypoint.Value.y)
            {
                if (OnLevelDotReached != null)
                {
                    OnLevelDotReached(levelDot + 1, levelProxyDropSource);
                }

                levelDot++;
                // Past the last dot the target becomes null, which ends the loop.
                var newTargetWaypoint = waypoints.Count > levelDot ? waypoints[levelDot] : (Vector2?)null;

                if (newTargetWaypoint.HasValue)
                {
                    SetSqueakAnimation(newTargetWaypoint.Value.x, targetWaypoint.Value.x);
                }

                targetWaypoint = newTargetWaypoint;
            }

            yield return null;
        }
    }

    private Vector3 GetTargetPosition(float progress)
    {
        // The curve maps progress, which grows by squeakSpeed per second, to a fraction of the
        // full spline length.
        float evalProgress = spline.FullLength * curve.Evaluate(progress);
        var pos = spline.Evaluate(evalProgress);
        return new Vector3(pos.x, pos.y, transform.localPosition.z);
    }

    private void SetSqueakAnimation(float targetX, float currentX)
    {
        string animation = string.Empty;
        float xDif = targetX - currentX;

        // For example, a next dot 120 to the right plays running right, while a gap of 70 either
        // way matches no branch and keeps the current animation.
        if (xDif <= -100)
        {
            animation = "squeak_running_left";
        }
        else if (xDif >= 100)
        {
            animation = "squeak_running_right";
        }
        else if (Mathf.Abs(xDif) < 50)
        {
            animation = "squeak_running_back";
        }

        if (animation != string.Empty && squeakSpine != null)
        {
            squeakSpine.PlayAnimation(0, animation, true);
        }
    }

    private IEnumerator PanCamera()
    {
        var mapView = UIViewManager.Instance.FindView<MapView>();

        yield return mapView.FocusOnLevel(1, 0.1f, null);
        yield return mapView.FocusOnLevel(cameraFocusLevelIndex, cameraFocusSpeed, Database.Curves.easeIn);

        if (OnCompleted != null)
        {
            OnCompleted();
        }

        yield return mapView.FocusOnLevel(1, 0.8f, Database.Curves.easeIn);
        // Ends MoveAnimation on its next frame even if dots remain.
        completed = true;
    }
}
