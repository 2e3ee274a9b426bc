namespace WelbeBex.Xplat.Darwin
{
/// <summary>
/// Base of the Apple hosts' info; only the hardware model is shared.
/// </summary>
public abstract class DarwinHostInfo : IHostInfo
{
	public abstract HostOS OperatingSystem { get; }

	public abstract string OperatingSystemVersion { get; }

	/// <summary>
	/// The hardware model from sysctl, such as "MacBookPro18,3"; "Unknown" when there is none.
	/// </summary>
	public virtual string DeviceDescription {
		get {
			var model = Shell.Execute("sysctl", "-n hw.model")?.Trim();
			if (string.IsNullOrEmpty(model))
				return "Unknown";
			return model;
		}
	}

	public abstract string DeviceIdentifier { get; }

	public abstract float ScreenDensity { get; }

	public abstract float ScreenWidthPoints { get; }

	public abstract float ScreenHeightPoints { get; }

	public abstract int ScreenWidthPixels { get; }

	public abstract int ScreenHeightPixels { get; }
}
}
