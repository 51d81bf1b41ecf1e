// Replacement for the maker's Synetro configuration manager: reads the game's configuration (JSON TextAsset through Resources) and serves its sections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Synetro
{
	/// <summary>
	/// Keeps the raw configuration (a Hashtable of sections) and the game's typed view of it.
	/// GetConfig&lt;T&gt; answers, in order: the typed configuration's [JsonSerializable] member of type T,
	/// else the section named by T's [ConfigProvider("Key")], else a new T (its own defaults).
	/// </summary>
	public abstract class ConfigurationManagerBase
	{
		private readonly Dictionary<Type, object> sections = new Dictionary<Type, object>();

		protected ConfigurationManagerBase()
		{
			Current = this;
		}

		/// <summary>
		/// The last configuration manager created.
		/// </summary>
		public static ConfigurationManagerBase Current { get; protected set; }

		/// <summary>
		/// The configuration as decoded from JSON: section key to Hashtable/ArrayList/value.
		/// </summary>
		public Hashtable RawConfiguration { get; private set; }

		public event Action ConfigurationUpdated;

		protected abstract object TypedConfiguration { get; }

		/// <summary>
		/// Decodes the TextAsset of that Resources name; a missing or unreadable file gives an empty
		/// configuration (every section at its defaults).
		/// </summary>
		protected static Hashtable LoadResource(string resourceName)
		{
			TextAsset asset = Resources.Load<TextAsset>(resourceName);
			Hashtable raw = asset != null ? MiniJsonExtensions.hashtableFromJson(asset.text) : null;
			if (raw == null)
			{
				Debug.LogError("Configuration '" + resourceName + "' is missing or not a JSON object; using defaults.");
			}
			return raw ?? new Hashtable();
		}

		/// <summary>
		/// Replaces the whole configuration, rebuilds the typed view and raises ConfigurationUpdated.
		/// </summary>
		public void UpdateConfiguration(Hashtable raw)
		{
			SetRaw(raw);
			if (ConfigurationUpdated != null)
			{
				ConfigurationUpdated();
			}
		}

		protected void SetRaw(Hashtable raw)
		{
			RawConfiguration = raw ?? new Hashtable();
			sections.Clear();
			Build(RawConfiguration);
		}

		protected abstract void Build(Hashtable raw);

		/// <summary>
		/// The raw value of one section, or null.
		/// </summary>
		public object GetSection(string key)
		{
			return RawConfiguration != null ? RawConfiguration[key] : null;
		}

		public T GetConfig<T>() where T : class
		{
			object section;
			if (sections.TryGetValue(typeof(T), out section))
			{
				return (T)section;
			}
			section = FindTypedMember(typeof(T));
			if (section == null)
			{
				ConfigProviderAttribute provider = (ConfigProviderAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(ConfigProviderAttribute));
				Hashtable raw = provider != null ? GetSection(provider.Key) as Hashtable : null;
				section = raw != null ? JsonSerializer.HashtableToObject(typeof(T), raw) : Activator.CreateInstance(typeof(T), true);
			}
			sections[typeof(T)] = section;
			return (T)section;
		}

		private object FindTypedMember(Type type)
		{
			object config = TypedConfiguration;
			if (config == null)
			{
				return null;
			}
			if (type.IsInstanceOfType(config))
			{
				return config;
			}
			foreach (PropertyInfo property in config.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				if (property.PropertyType == type && property.GetIndexParameters().Length == 0 && Attribute.IsDefined(property, typeof(JsonSerializable)))
				{
					return property.GetValue(config, null);
				}
			}
			return null;
		}
	}

	/// <summary>
	/// The typed part: TConfig is the game's configuration class, read from the raw sections through its
	/// [JsonSerializable("Key")] members.
	/// </summary>
	public abstract class ConfigurationManagerBase<TConfig> : ConfigurationManagerBase where TConfig : class
	{
		protected ConfigurationManagerBase(string resourceName)
		{
			SetRaw(LoadResource(resourceName));
		}

		public TConfig Config { get; private set; }

		protected override object TypedConfiguration
		{
			get { return Config; }
		}

		protected override void Build(Hashtable raw)
		{
			Config = JsonSerializer.HashtableToObject<TConfig>(raw);
		}
	}
}
