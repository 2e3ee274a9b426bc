using System;

namespace WelbeBex.Xplat.HTTP
{
	/// <summary>
	/// Sends a request and hands the raw result to the handler; the User-Agent is filled in when
	/// the request names none.
	/// </summary>
	public interface IHTTPExecutor
	{
		string UserAgent { get; }
		IHTTPOperation Execute (HTTPRequest request, Action<HTTPExecutorResult> resultHandler);
	}
}
