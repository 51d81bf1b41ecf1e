// Replacement for the maker's [JsonSerializable] attribute: the JSON key of a property or field, and the element type of its list/dictionary.
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
public class JsonSerializable : Attribute
{
	public JsonSerializable(string key, Type elementType = null)
	{
		Key = key;
		ElementType = elementType;
	}

	public string Key { get; private set; }

	public Type ElementType { get; private set; }
}
