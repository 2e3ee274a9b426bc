/*
 * Lists host operating systems; Unknown is zero, so default values read as Unknown.
 */
namespace WelbeBex.Xplat {

	public enum HostOS {
		Unknown = 0,
		Android,
		iOS,
		macOS,
		Windows,
		Linux,
	}

}
