// Replacement for the maker's VelviNia.Validation [OptionalSerializedField]: a serialized field that may be left unassigned.
using System;

namespace VelviNia.Validation
{
	[AttributeUsage(AttributeTargets.Field)]
	public class OptionalSerializedFieldAttribute : Attribute
	{
	}
}
