/*
 * Handle that an executor returns for a sent request, through which it can be cancelled.
 */
namespace WelbeBex.Xplat.HTTP
{
	public interface IHTTPOperation
	{
		bool IsCancelled { get; }
		void Cancel ();
	}
}
