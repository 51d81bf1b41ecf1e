// Replacement for the maker's Synetro [ConfigProvider("Key")]: the configuration section a config class is read from.
using System;

namespace Synetro
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public class ConfigProviderAttribute : Attribute
	{
		public ConfigProviderAttribute(string key)
		{
			Key = key;
		}

		public string Key { get; private set; }
	}
}
