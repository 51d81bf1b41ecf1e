// Replacement for the maker's [Hashable] attribute: marks a level field that is saved, with its default value.
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class HashableAttribute : Attribute
{
	public HashableAttribute(object defaultValue)
	{
		DefaultValue = defaultValue;
	}

	public object DefaultValue { get; private set; }
}
