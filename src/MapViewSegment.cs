/*
 * Serializable background segment of the map: a position and an image name.
 */
using System;
using UnityEngine;

[Serializable]
public class MapViewSegment
{
    public Vector3 position;

    public string imageName;
}
