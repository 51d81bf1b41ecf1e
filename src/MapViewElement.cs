/*
 * Serializable record of one placed map object: its transform, prefab names, instantiator
 * parameters and spawn state.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class MapViewElement
{
    public Vector3 position;

    public Vector3 scale;

    public Quaternion rotation;

    public string prefabName;

    public string innerPrefabName;

    [HideInInspector]
    public string instantiatorParametersAsString;

    public Hashtable InstantiatorParametersAsHashtable { get; set; }

    [HideInInspector]
    public Transform SpawnObject;

    public bool IsCreated { get; set; }

    /// <summary>
    /// minY and maxY are not saved with the asset.
    /// </summary>
    [NonSerialized]
    public float maxY;

    [NonSerialized]
    public float minY;
}
