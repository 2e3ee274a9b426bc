/*
 * Reports Windows host details. Each value is computed by a static initializer on first access
 * through a Lazy field and then cached for the instance. The OS version and model come from wmic
 * output parsed by GetWMIProperty, the identifier from the registry's MachineGuid value, and the
 * screen size from GetSystemMetrics. Density is fixed at 1, so point sizes equal pixel sizes.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace WelbeBex.Xplat.Windows
{
public class WindowsHostInfo : IHostInfo
{
	public HostOS OperatingSystem => HostOS.Windows;

	public string OperatingSystemVersion => operatingSystemVersion.Value;

	public string DeviceDescription => deviceDescription.Value;

	public string DeviceIdentifier => deviceIdentifier.Value;

	public float ScreenDensity => screenDensity.Value;

	public float ScreenWidthPoints => ScreenWidthPixels / ScreenDensity;

	public float ScreenHeightPoints => ScreenHeightPixels / ScreenDensity;

	public int ScreenWidthPixels => screenWidthPixels.Value;

	public int ScreenHeightPixels => screenHeightPixels.Value;

	private static string InitOperatingSystemVersion()
	{
		return GetWMIProperty("os", "version") ?? "Unknown";
	}

	private static string InitDeviceDescription()
	{
		return GetWMIProperty("computersystem", "model") ?? "Unknown device";
	}

	private static string InitDeviceIdentifier()
	{
		using var key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Cryptography");
		if (key != null) {
			Console.WriteLine(key.GetValue("MachineGuid"));
			// The value is returned only when it is a string. A missing key or value gives null,
			// so DeviceIdentifier can be null instead of a fallback text.
			return key.GetValue("MachineGuid") as string;
		}
		return null;
	}

	private enum DeviceCap
	{
		VERTRES = 10, // Height
		DESKTOPVERTRES = 117 // Physical height
	}

	[DllImport("user32.dll")]
	private static extern int GetSystemMetrics(int nIndex);

	[DllImport("gdi32.dll")]
	static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

	private static float InitScreenDensity()
	{
		// GDI API only returns sizes in pixels, attempting POI calculation is not possible
		return 1.0F;
	}

	private static int InitScreenWidth()
	{
		try {
			// Index 0 is the primary screen width in pixels, and index 1 in the next method is its
			// height; any exception from the native call gives 0.
			return GetSystemMetrics(0);
		}
		catch {
			// ignored
		}

		return 0;
	}

	private static int InitScreenHeight()
	{
		try {
			return GetSystemMetrics(1);
		}
		catch {
			// ignored
		}

		return 0;
	}

	private static string GetWMIProperty(string alias, string property)
	{
		try {
			// The list format prints lines like "Version=10.0". The call times out after 5
			// seconds; Shell gives null then, or when wmic is missing.
			var result = Shell.Execute("wmic", $"{alias} get {property} /format:list", TimeSpan.FromSeconds(5.0));
			// A null result from Shell becomes an empty array, so the method falls through to
			// null.
			foreach (var line in result?.Split('\n') ?? new string[0]) {
				if (line.StartsWith(property, StringComparison.OrdinalIgnoreCase)) {
					var parts = line.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
					// RemoveEmptyEntries drops the empty piece after a trailing "=", so an unset
					// property gives one part and is skipped, as is a value that itself contains
					// "=". For example, "Model=ABC\r" splits into "Model" and "ABC\r", and Trim
					// gives "ABC".
					if (parts.Length == 2) {
						// The property isn't available property will return "<property value>="
						var value = parts[1].Trim();
						if (value == "")
							value = null;
						return value;
					}
				}
			}
		}
		catch (Win32Exception) { }
		return null;
	}

	/// <summary>
	/// In its default mode, Lazy runs each initializer once even with concurrent readers. An
	/// exception thrown by an initializer is cached and thrown again on later reads.
	/// </summary>
	readonly Lazy<string> operatingSystemVersion = new Lazy<string>(InitOperatingSystemVersion);
	readonly Lazy<string> deviceDescription = new Lazy<string>(InitDeviceDescription);
	readonly Lazy<string> deviceIdentifier = new Lazy<string>(InitDeviceIdentifier);
	readonly Lazy<float> screenDensity = new Lazy<float>(InitScreenDensity);
	readonly Lazy<int> screenWidthPixels = new Lazy<int>(InitScreenWidth);
	readonly Lazy<int> screenHeightPixels = new Lazy<int>(InitScreenHeight);
}
}
