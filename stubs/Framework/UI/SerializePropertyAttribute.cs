// Replacement for the maker's UI toolkit: marks a property that an instantiator's saved parameters set.
using System;

namespace Instantiator
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class SerializePropertyAttribute : Attribute
    {
    }
}
