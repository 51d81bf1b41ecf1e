/*
 * Map element that loads its prefab through a fiber and can unload it again.
 */
using System.Collections;
using System.Collections.Generic;
using Fibers;
using Synetro;
using UnityEngine;

public class MapViewAssetBundleElement : MonoBehaviour
{
    [System.NonSerialized]
    [HideInInspector]
    public string prefabName;

    [System.NonSerialized]
    [HideInInspector]
    public float posY;

    public Hashtable instantiatorParametersAsHashtable;

    private Instantiator.Instantiator instantiator;

    private Fiber loadFiber;

    public void LoadAndShow()
    {
        // Clearing the instantiator first means a later Unload never destroys objects from an
        // earlier load.
        instantiator = null;
        loadFiber = new Fiber();
        loadFiber.Start(LoadPrefab());
    }

    public void Unload()
    {
        // Unload calls Terminate on loadFiber, so LoadAndShow must have run at least once
        // beforehand.
        loadFiber.Terminate();
        if (instantiator != null)
        {
            // The instance is fetched through the instantiator, so it is destroyed before the
            // instantiator itself.
            Object.Destroy(instantiator.GetInstance());
            Object.Destroy(instantiator);
            instantiator = null;
        }
    }

    private IEnumerator LoadPrefab()
    {
        yield return null;
    }
}
