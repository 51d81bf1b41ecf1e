/*
 * Defers building a list cell's content until the list panel reports that cell visible. Init
 * stores the pool, prefab, data key and callback, and subscribes to the panel's visibility event.
 * Every stub receives that event and ignores it unless the element is its own UIElement.
 */
using System;
using UnityEngine;

public class CellStub : MonoBehaviour
{
	SpawnPool spawnPool;
	UIListPanel listPanel;
	object dataUniqueKey;
	Transform prefabToShow;
	Action<Transform, object> onCellInitialize;

	Transform spawnedObject;

	UIElement myUIElement;

	public void Init(SpawnPool pool, UIListPanel list, object dataKey, Transform prefab, Action<Transform, object> onCellInit)
	{
		spawnPool = pool;
		listPanel = list;
		dataUniqueKey = dataKey;
		prefabToShow = prefab;
		onCellInitialize = onCellInit;

		listPanel.OnCellVisibilityChanged += OnCellVisibilityChanged;
		myUIElement = transform.GetComponent<UIElement>();
	}

	void OnDestroy()
	{
		listPanel.OnCellVisibilityChanged -= OnCellVisibilityChanged;
	}

	void OnCellVisibilityChanged(UIElement element, bool visible)
	{
		if (myUIElement != element)
			return;

		if (visible)
			Spawn();
		else
			Despawn();
	}

	void Spawn()
	{
		spawnedObject = spawnPool.Spawn(prefabToShow);
		// The pooled object gets this stub's size and layer before it is parented, so the callback
		// receives it already laid out.
		spawnedObject.GetComponent<UIElement>().SetSizeAndDoLayout(myUIElement.Size);
		spawnedObject.gameObject.SetLayerRecursively(gameObject.layer);
		spawnedObject.SetParent(transform, false);

		if (onCellInitialize != null)
			onCellInitialize(spawnedObject, dataUniqueKey);
	}

	void Despawn()
	{
		if (spawnedObject != null)
		{
			spawnPool.Despawn(spawnedObject);
		}
	}
}
