// Replacement for JetBrains.Annotations: marks code used through reflection (no effect at run time).
using System;

namespace JetBrains.Annotations
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public sealed class UsedImplicitlyAttribute : Attribute
	{
	}
}
