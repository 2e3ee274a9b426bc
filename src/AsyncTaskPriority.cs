/*
 * Priority levels stored as shorts, from High at -4 to Background at 10.
 */
namespace WelbeBex.Xplat {

	public enum AsyncTaskPriority : short {
		High = -4,
		Default = 0,
		Low = 1,
		Background = 10,
	}

}
