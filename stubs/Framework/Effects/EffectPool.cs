// Replacement for the maker's VelviNia.Foundation.Effects EffectPool: spawns effects by prefab name, reusing finished ones.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VelviNia.Foundation.Effects
{
	public class EffectPool : MonoBehaviour
	{
		/// <summary>
		/// Prefab names whose component is named otherwise (what the prefabs carry in the game's assets).
		/// Other names use the SpawnedEffect type of that name or name + "Effect", else ParticleEffect.
		/// </summary>
		private static readonly Dictionary<string, string> componentNames = new Dictionary<string, string>
		{
			{ "AddMove", "AddedMoveEffect" },
			{ "AwesomeMessage", "GameMessageEffect" },
			{ "PresentCollected", "GameMessageEffect" }
		};

		private static EffectPool instance;

		private readonly Dictionary<string, Stack<SpawnedEffect>> freeEffects = new Dictionary<string, Stack<SpawnedEffect>>();

		public static EffectPool Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameObject("EffectPool").AddComponent<EffectPool>();
				}
				return instance;
			}
		}

		/// <summary>
		/// A finished effect of that name (else a new one) at the world position and layer, active and
		/// running its animation with the parameters.
		/// </summary>
		public SpawnedEffect SpawnEffect(string prefabName, Vector3 worldPos, int layer, params object[] parameters)
		{
			SpawnedEffect effect = null;
			Stack<SpawnedEffect> free;
			if (freeEffects.TryGetValue(prefabName, out free))
			{
				while (free.Count > 0 && effect == null)
				{
					effect = free.Pop();
				}
			}
			if (effect == null)
			{
				effect = (SpawnedEffect)Prefab.Create(EffectType(prefabName), prefabName, transform);
				effect.PrefabName = prefabName;
			}
			effect.transform.position = worldPos;
			effect.gameObject.SetLayerRecursively(layer);
			effect.gameObject.SetActive(true);
			effect.Spawn(parameters);
			return effect;
		}

		public void DespawnEffect(Transform obj)
		{
			SpawnedEffect effect = obj != null ? obj.GetComponent<SpawnedEffect>() : null;
			if (effect != null)
			{
				effect.Despawn();
			}
			else if (obj != null)
			{
				Destroy(obj.gameObject);
			}
		}

		internal void Return(SpawnedEffect effect)
		{
			if (effect == null)
			{
				return;
			}
			effect.gameObject.SetActive(false);
			effect.transform.SetParent(transform, false);
			Stack<SpawnedEffect> free;
			if (!freeEffects.TryGetValue(effect.PrefabName, out free))
			{
				free = new Stack<SpawnedEffect>();
				freeEffects[effect.PrefabName] = free;
			}
			if (!free.Contains(effect))
			{
				free.Push(effect);
			}
		}

		private static Type EffectType(string prefabName)
		{
			string componentName;
			if (!componentNames.TryGetValue(prefabName, out componentName))
			{
				componentName = prefabName;
			}
			return FindEffectType(componentName) ?? FindEffectType(componentName + "Effect") ?? typeof(ParticleEffect);
		}

		private static Type FindEffectType(string typeName)
		{
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(typeName, false);
				if (type != null && typeof(SpawnedEffect).IsAssignableFrom(type) && !type.IsAbstract)
				{
					return type;
				}
			}
			return null;
		}
	}
}
