using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace WelbeBex.Xplat
{
/// <summary>
/// A parsed JSON array, with values as in JSONObject.
/// </summary>
public class JSONArray : List<object>
{
	/// <summary>
	/// Throws on malformed JSON and when the text holds anything but an array.
	/// </summary>
	public static JSONArray Parse(byte[] data, Encoding encoding)
	{
		return JSONObject.Parse<JSONArray>(data, encoding, JsonValueKind.Array);
	}
}
}
