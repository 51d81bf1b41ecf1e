// Replacement for the Prime31 plugins' JSON pretty-printer (Prime31.JsonFormatter).
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Prime31
{
	public static class JsonFormatter
	{
		/// <summary>
		/// The JSON indented; text that is not JSON comes back unchanged.
		/// </summary>
		public static string prettyPrint(string json)
		{
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return System.Text.Json.JsonSerializer.Serialize(document.RootElement, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
				}
			}
			catch (JsonException)
			{
				return json;
			}
		}
	}
}
