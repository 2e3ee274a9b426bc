/*
 * Exception that carries an HTTP status code, with a generic message and code -1 when neither is
 * given.
 */
using System;

namespace WelbeBex.Xplat.HTTP
{
public class HTTPError : Exception
{
	public const string DefaultMessage = "Unknown error";

	public int Code {
		get;
		private set;
	}

	public HTTPError(string message = DefaultMessage, int code = -1)
		: base(message)
	{
		Code = code;
	}
}
}
