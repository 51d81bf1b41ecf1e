// Replacement for the MiniJSON library: JSON text <-> Hashtable/ArrayList/double/string/bool/null, over System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Objects become Hashtable, arrays ArrayList, every number a double. Empty or invalid text gives null.
		/// </summary>
		public static object decode(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				{
					return FromElement(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string encode(object value)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(writer, value, 0);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static object FromElement(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Hashtable table = new Hashtable();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						table[property.Name] = FromElement(property.Value);
					}
					return table;
				case JsonValueKind.Array:
					ArrayList list = new ArrayList();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(FromElement(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		private static void Write(Utf8JsonWriter writer, object value, int depth)
		{
			if (value == null || depth > 64)
			{
				writer.WriteNullValue();
				return;
			}
			switch (value)
			{
				case string text:
					writer.WriteStringValue(text);
					return;
				case bool flag:
					writer.WriteBooleanValue(flag);
					return;
				case char character:
					writer.WriteStringValue(character.ToString());
					return;
				case Enum enumValue:
					writer.WriteStringValue(enumValue.ToString());
					return;
				case DateTime date:
					writer.WriteStringValue(date.ToString("o", CultureInfo.InvariantCulture));
					return;
				case float single:
					WriteDouble(writer, single);
					return;
				case double number:
					WriteDouble(writer, number);
					return;
				case decimal money:
					writer.WriteNumberValue(money);
					return;
				case IDictionary dictionary:
					writer.WriteStartObject();
					foreach (DictionaryEntry entry in dictionary)
					{
						writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
						Write(writer, entry.Value, depth + 1);
					}
					writer.WriteEndObject();
					return;
				case IEnumerable items:
					writer.WriteStartArray();
					foreach (object item in items)
					{
						Write(writer, item, depth + 1);
					}
					writer.WriteEndArray();
					return;
			}
			if (value is IConvertible && value.GetType().IsPrimitive)
			{
				if (value is ulong)
				{
					writer.WriteNumberValue((ulong)value);
				}
				else
				{
					writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
				}
				return;
			}
			Hashtable members = JsonSerializer.ObjectToHashtable(value);
			if (members.Count > 0)
			{
				Write(writer, members, depth + 1);
			}
			else
			{
				writer.WriteStringValue(value.ToString());
			}
		}

		private static void WriteDouble(Utf8JsonWriter writer, double number)
		{
			if (double.IsNaN(number) || double.IsInfinity(number))
			{
				writer.WriteNullValue();
			}
			else if (number == Math.Floor(number) && Math.Abs(number) < 1e15)
			{
				writer.WriteNumberValue((long)number);
			}
			else
			{
				writer.WriteNumberValue(number);
			}
		}
	}
}
