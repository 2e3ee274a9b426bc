using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace WelbeBex.Xplat.Linux
{
/// <summary>
/// Screen metrics are not read on Linux; the size properties return 0 and the density is 1.
/// </summary>
public class LinuxHostInfo : IHostInfo
{
	public HostOS OperatingSystem => HostOS.Linux;

	public string OperatingSystemVersion {
		get {
			// First we can try to call LSB, but it seems most distribution don't include it by default
			var result = Shell.Execute("lsb_release", "-d")?.Trim();
			if (!String.IsNullOrEmpty(result)) {
				var matchOptions = RegexOptions.IgnoreCase | RegexOptions.Multiline;
				// No match leaves an empty string, which gets the fallback text below.
				result = Regex.Match(result, @"Description:[\s+](?<description>.+)\n?", matchOptions)?.Groups["description"]?.Value;
			}
			else {
				// Then we can try to read the /etc/issue file, but it seems some distribution don't include any data there...
				result = Shell.Execute("cat", "/etc/issue")?.Trim().Split('\n')?.FirstOrDefault();
			}

			return string.IsNullOrEmpty(result) ? "Unknown Linux distribution" : result;
		}
	}

	public string DeviceDescription {
		get {
			string vendor = Shell.Execute("cat", "/sys/devices/virtual/dmi/id/sys_vendor")?.Trim() ?? "";
			string model = Shell.Execute("cat", "/sys/devices/virtual/dmi/id/product_name")?.Trim() ?? "";
			// Trim keeps a lone vendor or model from carrying a stray space.
			string device = (vendor + " " + model).Trim();

			if (string.IsNullOrEmpty(device))
				return "Unknown";
			return device;
		}
	}

	public string DeviceIdentifier {
		get {
			string id = Shell.Execute("cat", "/etc/machine-id")?.Trim() ?? "";
			// Falls back to the D-Bus copy when /etc/machine-id is missing or empty.
			if (string.IsNullOrEmpty(id)) {
				id = Shell.Execute("cat", "/var/lib/dbus/machine-id")?.Trim() ?? "";
			}

			if (string.IsNullOrEmpty(id))
				return "unknown";
			return id;
		}
	}

	public float ScreenDensity {
		get {
			return 1.0F;
		}
	}

	public float ScreenWidthPoints {
		get {
			return 0.0F;
		}
	}

	public float ScreenHeightPoints {
		get {
			return 0;
		}
	}

	public int ScreenWidthPixels {
		get {
			return 0;
		}
	}

	public int ScreenHeightPixels {
		get {
			return 0;
		}
	}
}
}
