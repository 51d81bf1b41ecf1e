// Replacement for the maker's JsonSerializer: objects <-> Hashtable/ArrayList through their [JsonSerializable("key", elementType)] properties and fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

public static class JsonSerializer
{
	private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// A new T (its constructor's defaults) with every key present in the table written to the member
	/// that names it; a value that does not fit its member is logged and skipped. Null gives null.
	/// </summary>
	public static T HashtableToObject<T>(Hashtable table)
	{
		return (T)HashtableToObject(typeof(T), table);
	}

	public static object HashtableToObject(Type type, Hashtable table)
	{
		if (table == null)
		{
			return null;
		}
		object result = Activator.CreateInstance(type, true);
		foreach (SerializedMember member in GetMembers(type))
		{
			if (!member.CanWrite || !table.ContainsKey(member.Attribute.Key))
			{
				continue;
			}
			try
			{
				member.SetValue(result, ReadValue(member.Type, member.Attribute.ElementType, table[member.Attribute.Key]));
			}
			catch (Exception e)
			{
				// A value that does not fit its member leaves the member at its default.
				UnityEngine.Debug.LogWarning("JsonSerializer: " + type.Name + "." + member.Attribute.Key + " could not be read: " + e.Message);
			}
		}
		return result;
	}

	/// <summary>
	/// Every [JsonSerializable] member under its key. Null gives null.
	/// </summary>
	public static Hashtable ObjectToHashtable(object obj)
	{
		if (obj == null)
		{
			return null;
		}
		Hashtable table = new Hashtable();
		foreach (SerializedMember member in GetMembers(obj.GetType()))
		{
			table[member.Attribute.Key] = WriteValue(member.GetValue(obj));
		}
		return table;
	}

	public static List<T> ArrayListToGenericList<T>(ArrayList list)
	{
		if (list == null)
		{
			return null;
		}
		List<T> result = new List<T>(list.Count);
		foreach (object item in list)
		{
			result.Add((T)ReadValue(typeof(T), null, item));
		}
		return result;
	}

	public static ArrayList GenericListToArrayList<T>(List<T> list)
	{
		if (list == null)
		{
			return null;
		}
		ArrayList result = new ArrayList(list.Count);
		foreach (T item in list)
		{
			result.Add(WriteValue(item));
		}
		return result;
	}

	/// <summary>
	/// Converts a decoded JSON value (Hashtable, ArrayList, double, string, bool, null) to the member type.
	/// </summary>
	public static object ReadValue(Type type, Type elementType, object raw)
	{
		Type nullable = Nullable.GetUnderlyingType(type);
		if (raw == null)
		{
			return type.IsValueType && nullable == null ? Activator.CreateInstance(type) : null;
		}
		if (nullable != null)
		{
			type = nullable;
		}
		if (type == typeof(object) || type.IsInstanceOfType(raw) && !(raw is IList && type.IsGenericType))
		{
			return raw;
		}
		if (type == typeof(string))
		{
			return Convert.ToString(raw, CultureInfo.InvariantCulture);
		}
		if (type.IsEnum)
		{
			string name = raw as string;
			return name != null ? Enum.Parse(type, name, true) : Enum.ToObject(type, Convert.ToInt64(raw, CultureInfo.InvariantCulture));
		}
		if (type == typeof(DateTime))
		{
			string text = raw as string;
			return text != null
				? DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
				: DateTimeOffset.FromUnixTimeSeconds(Convert.ToInt64(raw, CultureInfo.InvariantCulture)).UtcDateTime;
		}
		if (type == typeof(TimeSpan))
		{
			return TimeSpan.FromSeconds(Convert.ToDouble(raw, CultureInfo.InvariantCulture));
		}
		if (type.IsPrimitive || type == typeof(decimal))
		{
			if (type == typeof(bool) && raw is string)
			{
				return bool.Parse((string)raw);
			}
			if (raw is string || IsFloating(raw) && !IsFloating(type))
			{
				double number = Convert.ToDouble(raw, CultureInfo.InvariantCulture);
				return Convert.ChangeType(Math.Round(number), type, CultureInfo.InvariantCulture);
			}
			return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
		}
		if (type.IsArray)
		{
			IList items = (IList)raw;
			Array array = Array.CreateInstance(type.GetElementType(), items.Count);
			for (int i = 0; i < items.Count; i++)
			{
				array.SetValue(ReadValue(type.GetElementType(), null, items[i]), i);
			}
			return array;
		}
		if (type.IsGenericType && typeof(IDictionary).IsAssignableFrom(type))
		{
			Type[] arguments = type.GetGenericArguments();
			IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
			foreach (DictionaryEntry entry in (IDictionary)raw)
			{
				dictionary[ReadValue(arguments[0], null, entry.Key)] = ReadValue(arguments[1], null, entry.Value);
			}
			return dictionary;
		}
		if (typeof(IList).IsAssignableFrom(type))
		{
			Type itemType = type.IsGenericType ? type.GetGenericArguments()[0] : (elementType ?? typeof(object));
			IList list = (IList)Activator.CreateInstance(type);
			foreach (object item in (IList)raw)
			{
				list.Add(ReadValue(itemType, null, item));
			}
			return list;
		}
		Hashtable table = raw as Hashtable;
		if (table != null)
		{
			return HashtableToObject(type, table);
		}
		return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Converts a member value to what JSON holds: Hashtable, ArrayList, numbers, string, bool, null.
	/// Enums are written by name and dates as round-trip text.
	/// </summary>
	public static object WriteValue(object value)
	{
		if (value == null || value is string || value is bool || value is Hashtable || (value.GetType().IsPrimitive && !(value is char)) || value is decimal)
		{
			return value;
		}
		if (value is char || value is Enum)
		{
			return value.ToString();
		}
		if (value is DateTime)
		{
			return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
		}
		if (value is TimeSpan)
		{
			return ((TimeSpan)value).TotalSeconds;
		}
		IDictionary dictionary = value as IDictionary;
		if (dictionary != null)
		{
			Hashtable table = new Hashtable();
			foreach (DictionaryEntry entry in dictionary)
			{
				table[Convert.ToString(WriteValue(entry.Key), CultureInfo.InvariantCulture)] = WriteValue(entry.Value);
			}
			return table;
		}
		IEnumerable items = value as IEnumerable;
		if (items != null)
		{
			ArrayList list = new ArrayList();
			foreach (object item in items)
			{
				list.Add(WriteValue(item));
			}
			return list;
		}
		return ObjectToHashtable(value);
	}

	private static bool IsFloating(object value)
	{
		return value is double || value is float || value is decimal;
	}

	private static bool IsFloating(Type type)
	{
		return type == typeof(double) || type == typeof(float) || type == typeof(decimal);
	}

	private static readonly Dictionary<Type, List<SerializedMember>> membersCache = new Dictionary<Type, List<SerializedMember>>();

	private static List<SerializedMember> GetMembers(Type type)
	{
		List<SerializedMember> members;
		lock (membersCache)
		{
			if (membersCache.TryGetValue(type, out members))
			{
				return members;
			}
		}
		members = new List<SerializedMember>();
		HashSet<string> keys = new HashSet<string>();
		// Derived members first, so a member hidden with "new" is read through the derived declaration.
		for (Type current = type; current != null && current != typeof(object); current = current.BaseType)
		{
			foreach (MemberInfo info in current.GetMembers(MemberFlags | BindingFlags.DeclaredOnly))
			{
				if (!(info is PropertyInfo || info is FieldInfo))
				{
					continue;
				}
				PropertyInfo property = info as PropertyInfo;
				if (property != null && property.GetIndexParameters().Length > 0)
				{
					continue;
				}
				JsonSerializable attribute = (JsonSerializable)Attribute.GetCustomAttribute(info, typeof(JsonSerializable), true);
				if (attribute != null && keys.Add(attribute.Key))
				{
					members.Add(new SerializedMember(info, attribute));
				}
			}
		}
		lock (membersCache)
		{
			membersCache[type] = members;
		}
		return members;
	}

	private class SerializedMember
	{
		private readonly PropertyInfo property;
		private readonly FieldInfo field;

		public SerializedMember(MemberInfo info, JsonSerializable attribute)
		{
			property = info as PropertyInfo;
			field = info as FieldInfo;
			Attribute = attribute;
		}

		public JsonSerializable Attribute { get; private set; }

		public Type Type
		{
			get { return property != null ? property.PropertyType : field.FieldType; }
		}

		public bool CanWrite
		{
			get { return property != null ? property.GetSetMethod(true) != null : !field.IsInitOnly; }
		}

		public object GetValue(object target)
		{
			if (property != null)
			{
				return property.GetGetMethod(true) != null ? property.GetValue(target, null) : null;
			}
			return field.GetValue(target);
		}

		public void SetValue(object target, object value)
		{
			if (property != null)
			{
				property.SetValue(target, value, null);
			}
			else
			{
				field.SetValue(target, value);
			}
		}
	}
}
