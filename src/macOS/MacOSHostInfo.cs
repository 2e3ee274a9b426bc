/*
 * Reports macOS host details on top of DarwinHostInfo. The OS version comes from sw_vers. The
 * model and hardware UUID are parsed from system_profiler output, which is fetched once and cached
 * under a lock. Screen sizes come from the main display's current mode through CoreGraphics, in
 * points and in pixels, and the density is the larger of the two axes' pixels-per-point ratios.
 */
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using WelbeBex.ImageLoader;
using WelbeBex.Xplat.Darwin;

namespace WelbeBex.Xplat.macOS
{
public class macOSHostInfo : DarwinHostInfo, IHostInfo
{
	// Reference to the framework
	const string CoreGraphicsFramework = "/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics";

	#region DllImports
	// CoreGraphics, from: /System/Library/Frameworks/CoreGraphics.framework/CoreGraphics

	[DllImport(CoreGraphicsFramework)]
	extern static uint CGMainDisplayID();

	[DllImport(CoreGraphicsFramework)]
	extern static IntPtr CGDisplayCopyDisplayMode(uint displayID);

	[DllImport(CoreGraphicsFramework)]
	extern static void CGDisplayModeRelease(IntPtr mode);

	[DllImport(CoreGraphicsFramework)]
	extern static nuint CGDisplayModeGetWidth(IntPtr mode);

	[DllImport(CoreGraphicsFramework)]
	extern static nuint CGDisplayModeGetHeight(IntPtr mode);

	[DllImport(CoreGraphicsFramework)]
	extern static nuint CGDisplayModeGetPixelWidth(IntPtr mode);

	[DllImport(CoreGraphicsFramework)]
	extern static nuint CGDisplayModeGetPixelHeight(IntPtr mode);
	#endregion

	public override HostOS OperatingSystem => HostOS.macOS;

	/// <summary>
	/// Runs sw_vers again on every read; nothing is cached.
	/// </summary>
	public override string OperatingSystemVersion => Shell.Execute("sw_vers", "-productVersion");

	public override string DeviceDescription {
		get {
			string description = null;
			if (!string.IsNullOrEmpty(HardwareDataTypeProfile)) {
				var matchOptions = RegexOptions.IgnoreCase | RegexOptions.Multiline;
				// Match never returns null, so when nothing matches the result is an empty string,
				// which gets the base fallback below.
				description = Regex.Match(HardwareDataTypeProfile, @"Model Identifier:[\s+](?<device>.+)", matchOptions)?.Groups["device"]?.Value;
			}

			return string.IsNullOrEmpty(description) ? base.DeviceDescription : description;
		}
	}

	public override string DeviceIdentifier {
		get {
			string uuid = null;
			if (!string.IsNullOrEmpty(HardwareDataTypeProfile)) {
				var matchOptions = RegexOptions.IgnoreCase | RegexOptions.Multiline;
				// Takes the rest of the Hardware UUID line after one whitespace or plus character.
				// No profile or no match gives "unknown".
				uuid = Regex.Match(HardwareDataTypeProfile, @"Hardware UUID:[\s+](?<uuid>.+)", matchOptions)?.Groups["uuid"]?.Value;
			}

			return string.IsNullOrEmpty(uuid) ? "unknown" : uuid;
		}
	}

	private string HardwareDataTypeProfile
	{
		get
		{
			lock (hardwareDataTypeProfileLock)
			{
				// Only null triggers a run. A null result, such as on timeout, is retried on the
				// next read, while a non-null result is kept for the life of the instance. The
				// lock stops two threads from running system_profiler at the same time.
				if (hardwareDataTypeProfile == null)
				{
					hardwareDataTypeProfile = Shell.Execute("system_profiler", "SPHardwareDataType", TimeSpan.FromSeconds(5.0))?.Trim();
				}
				return hardwareDataTypeProfile;
			}
		}
	}

	public override float ScreenDensity {
		get {
			// For example, a mode 1440 points wide and 2880 pixels wide gives 2.0. Taking the
			// larger ratio covers axes whose ratios differ.
			return Math.Max(ScreenWidthPixels / ScreenWidthPoints, ScreenHeightPixels / ScreenHeightPoints);
		}
	}

	public override float ScreenWidthPoints {
		get {
			// A copied mode is owned by the caller, so each getter releases it right after
			// reading. Every getter copies its own mode, so ScreenDensity copies four.
			IntPtr mode = CGDisplayCopyDisplayMode(CGMainDisplayID());
			var pointWidth = (float)CGDisplayModeGetWidth(mode);
			CGDisplayModeRelease(mode);
			return pointWidth;
		}
	}

	public override float ScreenHeightPoints {
		get {
			IntPtr mode = CGDisplayCopyDisplayMode(CGMainDisplayID());
			var pointHeight = (float)CGDisplayModeGetHeight(mode);
			CGDisplayModeRelease(mode);
			return pointHeight;
		}
	}

	public override int ScreenWidthPixels {
		get {
			IntPtr mode = CGDisplayCopyDisplayMode(CGMainDisplayID());
			var pixelWidth = (int)CGDisplayModeGetPixelWidth(mode);
			CGDisplayModeRelease(mode);
			return pixelWidth;
		}
	}

	public override int ScreenHeightPixels {
		get {
			IntPtr mode = CGDisplayCopyDisplayMode(CGMainDisplayID());
			var pixelHeight = (int)CGDisplayModeGetPixelHeight(mode);
			CGDisplayModeRelease(mode);
			return pixelHeight;
		}
	}

	string hardwareDataTypeProfile;
	readonly object hardwareDataTypeProfileLock = new object();
}
}
