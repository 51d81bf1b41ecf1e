// Replacement for the maker's [SerializeLocalizableProperty] attribute: a saved property whose text is localised.
using System;

[AttributeUsage(AttributeTargets.Property)]
public class SerializeLocalizablePropertyAttribute : SerializePropertyAttribute
{
}
