// Stand-in for the maker's analytics service: one event as the stand-in recorded it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SynetroAnalytics
{
	/// <summary>
	/// One recorded event: where it went (source), its name and its fields.
	/// </summary>
	public class RecordedEvent
	{
		public RecordedEvent(string source, string name, Dictionary<string, object> fields)
		{
			Source = source;
			Name = name;
			Fields = fields;
		}

		public string Source { get; private set; }

		public string Name { get; private set; }

		public Dictionary<string, object> Fields { get; private set; }

		/// <summary>
		/// "[analytics] name Field=value Field=value" (the source is shown when it is not the game's own).
		/// </summary>
		public override string ToString()
		{
			StringBuilder line = new StringBuilder("[analytics] ");
			if (Source != "synetro")
			{
				line.Append(Source).Append(':');
			}
			line.Append(Name);
			foreach (KeyValuePair<string, object> field in Fields)
			{
				line.Append(' ').Append(field.Key).Append('=').Append(Convert.ToString(field.Value, CultureInfo.InvariantCulture));
			}
			return line.ToString();
		}
	}
}
