/*
 * Describes the host's OS, device and screen; point sizes are the pixel sizes divided by density.
 */
namespace WelbeBex.Xplat {

	public interface IHostInfo {
		HostOS OperatingSystem { get; }
		string? OperatingSystemVersion { get; }
		string? DeviceDescription { get; }
		string? DeviceIdentifier { get; }
		float ScreenDensity { get; }
		/// <summary>
		/// For example, 1080 pixels at density 2.5 give 432 points; a density of zero gives
		/// infinity or NaN rather than an exception.
		/// </summary>
		float ScreenWidthPoints => ScreenWidthPixels / ScreenDensity;
		float ScreenHeightPoints => ScreenHeightPixels / ScreenDensity ;
		int ScreenWidthPixels { get; }
		int ScreenHeightPixels { get; }
	}

}
