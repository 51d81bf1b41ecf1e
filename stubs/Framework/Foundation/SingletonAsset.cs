// Replacement for the maker's SingletonAsset<T>: a ScriptableObject loaded once through Resources from its [SingletonAssetPath].
using System;
using UnityEngine;

public abstract class SingletonAsset<T> : ScriptableObject where T : ScriptableObject
{
	private static T instance;

	/// <summary>
	/// Loads the asset named by [SingletonAssetPath] (else the type name) through Resources; a missing
	/// asset gives a blank instance, as the engine makes for an empty asset.
	/// </summary>
	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				SingletonAssetPathAttribute path = (SingletonAssetPathAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(SingletonAssetPathAttribute));
				string name = path != null ? path.ResourceName : typeof(T).Name;
				instance = Resources.Load<T>(name);
				if (instance == null)
				{
					instance = ScriptableObject.CreateInstance<T>();
				}
			}
			return instance;
		}
	}
}
