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
			AddCommonFields = addCommonFields;
		}

		public string Name { get; private set; }

		/// <summary>
		/// False for error reports, which go without the session's common fields.
		/// </summary>
		public bool AddCommonFields { get; private set; }
	}
}
