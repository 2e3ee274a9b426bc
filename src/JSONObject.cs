using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace WelbeBex.Xplat
{
/// <summary>
/// A parsed JSON object. Its values are string, long or double, bool, null, JSONObject or
/// JSONArray, nested as in the text.
/// </summary>
public class JSONObject : Dictionary<string, object>
{
	/// <summary>
	/// Throws on malformed JSON and when the text holds anything but an object.
	/// </summary>
	public static JSONObject Parse(byte[] data, Encoding encoding)
	{
		return Parse<JSONObject>(data, encoding, JsonValueKind.Object);
	}

	internal static T Parse<T>(byte[] data, Encoding encoding, JsonValueKind kind)
	{
		using (var document = JsonDocument.Parse(encoding.GetString(data))) {
			if (document.RootElement.ValueKind != kind)
				throw new FormatException($"Expected a JSON {kind}, found {document.RootElement.ValueKind}.");
			return (T)ToValue(document.RootElement);
		}
	}

	internal static object ToValue(JsonElement element)
	{
		switch (element.ValueKind) {
			case JsonValueKind.Object:
				var obj = new JSONObject();
				foreach (var property in element.EnumerateObject())
					obj[property.Name] = ToValue(property.Value);
				return obj;
			case JsonValueKind.Array:
				var array = new JSONArray();
				foreach (var item in element.EnumerateArray())
					array.Add(ToValue(item));
				return array;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				return element.TryGetInt64(out var number) ? (object)number : element.GetDouble();
			case JsonValueKind.True:
			case JsonValueKind.False:
				return element.GetBoolean();
			default:
				return null;
		}
	}
}
}
