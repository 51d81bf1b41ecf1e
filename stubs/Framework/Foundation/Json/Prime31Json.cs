// Replacement for the Prime31 plugins' JSON helper (Prime31.Json): encodes an object's public fields and properties, over MiniJSON.
using System;
using System.Collections;
using System.Reflection;

namespace Prime31
{
	public static class Json
	{
		public static string encode(object obj)
		{
			return MiniJSON.Json.encode(ToPlain(obj, 0));
		}

		/// <summary>
		/// Plain values pass through; lists and dictionaries are walked; other objects become a
		/// Hashtable of their public instance fields and readable properties.
		/// </summary>
		private static object ToPlain(object obj, int depth)
		{
			if (obj == null || depth > 16 || obj is string || obj is Enum || obj is DateTime || obj.GetType().IsPrimitive || obj is decimal)
			{
				return obj;
			}
			IDictionary dictionary = obj as IDictionary;
			if (dictionary != null)
			{
				Hashtable table = new Hashtable();
				foreach (DictionaryEntry entry in dictionary)
				{
					table[Convert.ToString(entry.Key, System.Globalization.CultureInfo.InvariantCulture)] = ToPlain(entry.Value, depth + 1);
				}
				return table;
			}
			IEnumerable items = obj as IEnumerable;
			if (items != null)
			{
				ArrayList list = new ArrayList();
				foreach (object item in items)
				{
					list.Add(ToPlain(item, depth + 1));
				}
				return list;
			}
			Hashtable members = new Hashtable();
			foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				members[field.Name] = ToPlain(field.GetValue(obj), depth + 1);
			}
			foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				if (property.CanRead && property.GetIndexParameters().Length == 0)
				{
					members[property.Name] = ToPlain(property.GetValue(obj, null), depth + 1);
				}
			}
			return members;
		}
	}
}
