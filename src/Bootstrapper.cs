using Microsoft.Extensions.Logging;

namespace WelbeBex.ImageLoader
{
/// <summary>
/// Holds the caller's logger, where the library's Log sends every message; while it is null they
/// go nowhere.
/// </summary>
public static class Bootstrapper
{
	public static ILogger Logger { get; set; }
}
}
