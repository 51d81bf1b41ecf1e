// Replacement for the maker's map streaming library (VelviNia.MapStreaming): the spot on the map where a dot's prefab is instantiated.
using UnityEngine;

public class MapInstantiator : MonoBehaviour
{
	public GameObject Prefab;

	public GameObject Instance { get; private set; }

	/// <summary>
	/// Instantiates the prefab (or an empty object when there is none) as an active child.
	/// </summary>
	public GameObject CreateInstance()
	{
		if (Instance != null)
		{
			Destroy(Instance);
		}
		Instance = Prefab != null ? Instantiate(Prefab) : new GameObject("Instance");
		Instance.transform.SetParent(transform, false);
		Instance.transform.localPosition = Vector3.zero;
		Instance.SetActive(true);
		return Instance;
	}

	/// <summary>
	/// The instance's component of type T; an instance without one (an empty prefab) gets it.
	/// </summary>
	public T GetInstance<T>() where T : Component
	{
		if (Instance == null)
		{
			return null;
		}
		T component = Instance.GetComponent<T>();
		if (component == null)
		{
			component = Instance.AddComponent<T>();
		}
		return component;
	}
}
