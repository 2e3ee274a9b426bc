/*
 * Exposes an optional app name, display name and version, and a non-null user agent string.
 */
using System;

namespace WelbeBex.Xplat;

public interface IAppInfo {
	string? Name { get; }
	string? DisplayName { get; }
	Version? Version { get; }
	string UserAgent { get; }
}
