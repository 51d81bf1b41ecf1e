// Stand-in for the maker's analytics event attribute ([Event("name")]): the name an event class is logged under.
using System;

namespace SynetroAnalytics
{
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class EventAttribute : Attribute
	{
		public EventAttribute(string name, bool addCommonFields = true)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
