/*
 * Supplies fixed fallback host details: an unknown OS, the runtime's platform and version string,
 * the machine name as both description and identifier, and a zero-sized screen at density 1.
 */
using System;

namespace WelbeBex.Xplat.Generic;

public class GenericHostInfo : IHostInfo
{
	public HostOS OperatingSystem => HostOS.Unknown;
	public string OperatingSystemVersion => $"{Environment.OSVersion.Platform} {Environment.OSVersion.VersionString}";
	public string DeviceDescription => Environment.MachineName ?? "Unknown";
	public string DeviceIdentifier => Environment.MachineName ?? "Unknown";
	public float ScreenDensity => 1.0f;
	public float ScreenWidthPoints => 0;
	public float ScreenHeightPoints => 0;
	public int ScreenWidthPixels => 0;
	public int ScreenHeightPixels => 0;
}
