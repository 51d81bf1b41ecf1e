/*
 * Tutorial view that hides its finger until the view appears, then moves it along the configured
 * waypoints in list order, and stops it before closing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConnectBusyBeesInGameTutorialView : UIView
{
    [SerializeField]
    private TutorialFinger tutorialFinger;

    [SerializeField]
    private List<Transform> tutorialFingerWaypoints;

    protected override void ViewLoad(object[] parameters)
    {
        tutorialFinger.gameObject.SetActive(false);
    }

    protected override void ViewDidAppear()
    {
        // Positions are read when the view appears, so waypoints moved after load are followed.
        var waypoints = new List<Vector3>(tutorialFingerWaypoints.Count);
        for (int i = 0; i < tutorialFingerWaypoints.Count; i++)
        {
            waypoints.Add(tutorialFingerWaypoints[i].position);
        }

        tutorialFinger.StartAnimation(waypoints);
    }

    private void OnClose(UIEvent e)
    {
        tutorialFinger.StopAnimation();
        Close(0);
    }
}
