/*
 * Declares typed getters and setters for strings, bools, ints, longs, floats, doubles and string
 * arrays. It also has presence, removal and clearing calls, and a separate set of calls for secure
 * strings.
 */
namespace WelbeBex.Xplat
{
/// <summary>
/// A key-value store of settings; the secure strings are kept apart from the others.
/// </summary>
public interface ISettingsStore
{
	/// <summary>
	/// Every getter takes a default of its own type, null unless given, and the non-string values
	/// are nullable, so null can be passed to a setter and returned.
	/// </summary>
	string GetString(string key, string defaultValue = null);
	/// <summary>
	/// Each setter except SetSecureString takes a synchronously flag, false by default; none of the
	/// secure-string calls has one.
	/// </summary>
	void SetString(string key, string value, bool synchronously = false);
	string GetSecureString(string key, string defaultValue = null);
	void SetSecureString(string key, string value);
	bool? GetBool(string key, bool? defaultValue = null);
	void SetBool(string key, bool? value, bool synchronously = false);
	int? GetInt(string key, int? defaultValue = null);
	void SetInt(string key, int? value, bool synchronously = false);
	long? GetLong(string key, long? defaultValue = null);
	void SetLong(string key, long? value, bool synchronously = false);
	float? GetFloat(string key, float? defaultValue = null);
	void SetFloat(string key, float? value, bool synchronously = false);
	double? GetDouble(string key, double? defaultValue = null);
	void SetDouble(string key, double? value, bool synchronously = false);
	string[] GetStringArray(string key, string[] defaultValue = null);
	void SetStringArray(string key, string[] value, bool synchronously = false);
	bool Contains(string key);
	void Remove(string key, bool synchronously = false);
	void RemoveSecureString(string key);
	void Clear(bool synchronously = false);
	void ClearSecureStrings();
}
}
