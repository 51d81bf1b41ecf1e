// Replacement for the maker's level asset loader: fills level objects from the JSON level files in Resources/Levels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

/// <summary>
/// Reads a JSON text into an object by setting only the fields and properties the JSON names,
/// so a level keeps the defaults its constructor gives for everything the file leaves out.
/// Enums are read by name or number.
/// </summary>
public static class LevelJson
{
	static readonly JsonDocumentOptions Options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

	public static JsonDocument Parse(string text)
	{
		return JsonDocument.Parse(text, Options);
	}

	public static void Populate(object target, JsonElement json)
	{
		if (json.ValueKind != JsonValueKind.Object)
		{
			return;
		}
		Type type = target.GetType();
		foreach (JsonProperty property in json.EnumerateObject())
		{
			MemberInfo member = FindMember(type, property.Name);
			if (member == null)
			{
				continue;
			}
			try
			{
				FieldInfo field = member as FieldInfo;
				if (field != null)
				{
					field.SetValue(target, Convert(field.FieldType, property.Value, field.GetValue(target)));
				}
				else
				{
					PropertyInfo prop = (PropertyInfo)member;
					object current = prop.CanRead ? prop.GetValue(target) : null;
					prop.SetValue(target, Convert(prop.PropertyType, property.Value, current));
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError("LevelJson: cannot read " + type.Name + "." + property.Name + ": " + e.Message);
			}
		}
	}

	static MemberInfo FindMember(Type type, string name)
	{
		const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
		{
			FieldInfo field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
			if (field != null && !field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(UnityEngine.SerializeField), true)))
			{
				return field;
			}
			PropertyInfo prop = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
			if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0)
			{
				return prop;
			}
		}
		return null;
	}

	public static object Convert(Type type, JsonElement json, object current = null)
	{
		if (json.ValueKind == JsonValueKind.Null)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
		Type nullable = Nullable.GetUnderlyingType(type);
		if (nullable != null)
		{
			return Convert(nullable, json);
		}
		if (type.IsEnum)
		{
			if (json.ValueKind == JsonValueKind.Number)
			{
				return Enum.ToObject(type, json.GetInt64());
			}
			return Enum.Parse(type, json.GetString(), true);
		}
		if (type == typeof(string))
		{
			return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
		}
		if (type == typeof(bool))
		{
			return json.GetBoolean();
		}
		if (type.IsPrimitive || type == typeof(decimal))
		{
			return System.Convert.ChangeType(json.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
		}
		if (type == typeof(object))
		{
			return json.Clone();
		}
		if (type.IsArray)
		{
			Type elementType = type.GetElementType();
			Array array = Array.CreateInstance(elementType, json.GetArrayLength());
			int i = 0;
			foreach (JsonElement item in json.EnumerateArray())
			{
				array.SetValue(Convert(elementType, item), i++);
			}
			return array;
		}
		if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
		{
			Type elementType = type.GetGenericArguments()[0];
			IList list = (IList)Activator.CreateInstance(type);
			foreach (JsonElement item in json.EnumerateArray())
			{
				list.Add(Convert(elementType, item));
			}
			return list;
		}
		if (typeof(IDictionary).IsAssignableFrom(type) && type.IsGenericType)
		{
			Type valueType = type.GetGenericArguments()[1];
			IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
			foreach (JsonProperty item in json.EnumerateObject())
			{
				dictionary[item.Name] = Convert(valueType, item.Value);
			}
			return dictionary;
		}
		object target = current ?? Activator.CreateInstance(type, true);
		Populate(target, json);
		return target;
	}

	/// <summary>
	/// What the engine's deserializer does for an asset: serialized list and array fields left
	/// null get empty ones, and null fields of [Serializable] classes get new instances.
	/// </summary>
	public static void FillSerializedDefaults(object target)
	{
		const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		for (Type t = target.GetType(); t != null && t != typeof(object) && t.Assembly != typeof(UnityEngine.Object).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(flags | BindingFlags.DeclaredOnly))
			{
				if (field.IsInitOnly || field.IsStatic || field.GetValue(target) != null || !(field.IsPublic || field.IsDefined(typeof(UnityEngine.SerializeField), true)))
				{
					continue;
				}
				Type type = field.FieldType;
				if (type.IsArray)
				{
					field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
				}
				else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					field.SetValue(target, Activator.CreateInstance(type));
				}
				else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
				{
					field.SetValue(target, Activator.CreateInstance(type));
				}
			}
		}
	}

	/// <summary>
	/// Finds a loaded type by its name (or full name) that derives from baseType.
	/// </summary>
	static readonly Dictionary<string, Type> foundTypes = new Dictionary<string, Type>();

	public static Type FindType(string name, Type baseType)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		Type cached;
		string key = name + "|" + baseType.FullName;
		if (foundTypes.TryGetValue(key, out cached))
		{
			return cached;
		}
		cached = SearchType(name, baseType);
		if (cached != null)
		{
			foundTypes[key] = cached;
		}
		return cached;
	}

	static Type SearchType(string name, Type baseType)
	{
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types;
			}
			foreach (Type t in types)
			{
				if (t != null && (t.Name == name || t.FullName == name) && baseType.IsAssignableFrom(t) && !t.IsAbstract)
				{
					return t;
				}
			}
		}
		return null;
	}
}
