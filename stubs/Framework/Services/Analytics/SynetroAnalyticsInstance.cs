// Stand-in for the maker's analytics service (SynetroAnalytics.Instance): every event is recorded in memory (name and fields) and printed on one console line; nothing is sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace SynetroAnalytics
{
	/// <summary>
	/// The service the game logs through as <c>SynetroAnalytics.Instance.LogEvent(...)</c>. An event is
	/// any object: its name comes from its [Event("name")] attribute (else its class name) and its
	/// fields are its OptionalParam/RequiredParam properties that hold a value, base class first.
	/// Tests read <see cref="Recorded"/>; a new analytics session (AnalyticsBase) starts it empty.
	/// </summary>
	public static class Instance
	{
		private static readonly List<RecordedEvent> recorded = new List<RecordedEvent>();

		/// <summary>
		/// Every event recorded this session, in order (the game's own events, and the attribution
		/// and Facebook app events under their sources "adjust" and "facebook").
		/// </summary>
		public static List<RecordedEvent> Recorded
		{
			get { return recorded; }
		}

		/// <summary>
		/// The analytics settings last handed in.
		/// </summary>
		public static Config Config { get; private set; }

		public static void ConfigurationUpdated(Config config)
		{
			Config = config;
		}

		public static void LogEvent(object analyticsEvent)
		{
			if (analyticsEvent == null)
			{
				return;
			}
			Type type = analyticsEvent.GetType();
			EventAttribute attribute = (EventAttribute)Attribute.GetCustomAttribute(type, typeof(EventAttribute), true);
			Record("synetro", attribute != null ? attribute.Name : type.Name, ReadFields(analyticsEvent));
		}

		/// <summary>
		/// Records and prints one event.
		/// </summary>
		public static RecordedEvent Record(string source, string name, Dictionary<string, object> fields)
		{
			RecordedEvent recordedEvent = new RecordedEvent(source, name, fields ?? new Dictionary<string, object>());
			recorded.Add(recordedEvent);
			Console.WriteLine(recordedEvent.ToString());
			return recordedEvent;
		}

		public static void Clear()
		{
			recorded.Clear();
		}

		private static Dictionary<string, object> ReadFields(object analyticsEvent)
		{
			List<Type> chain = new List<Type>();
			for (Type t = analyticsEvent.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				chain.Insert(0, t);
			}
			Dictionary<string, object> fields = new Dictionary<string, object>();
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (Type t in chain)
			{
				foreach (PropertyInfo property in t.GetProperties(flags))
				{
					if (!typeof(IEventParam).IsAssignableFrom(property.PropertyType) || property.GetIndexParameters().Length > 0)
					{
						continue;
					}
					IEventParam param = (IEventParam)property.GetValue(analyticsEvent, null);
					if (param != null && param.HasValue)
					{
						fields[property.Name] = param.Value;
					}
				}
			}
			return fields;
		}
	}
}
