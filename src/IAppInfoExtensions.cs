namespace WelbeBex.Xplat
{
public static class IAppInfoExtensions
{
	/// <summary>
	/// A user-agent product such as "MyApp/1.2.0.0"; a missing name or version takes a
	/// placeholder, so the result is never null.
	/// </summary>
	public static string DefaultUserAgent(this IAppInfo appInfo)
	{
		return $"{appInfo.Name ?? "UnknownApp"}/{appInfo.Version?.ToString() ?? "0.0"}";
	}
}
}
