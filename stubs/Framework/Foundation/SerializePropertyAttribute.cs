// Replacement for the maker's [SerializeProperty] attribute: a property the editor saves with the prefab.
using System;

[AttributeUsage(AttributeTargets.Property)]
public class SerializePropertyAttribute : Attribute
{
}
