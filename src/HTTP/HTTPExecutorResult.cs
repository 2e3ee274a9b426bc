/*
 * Holds the outcome of an HTTP request: status code, headers, body bytes and an optional error,
 * all set only by the constructor. Headers and body must be non-null, and the constructor throws
 * ArgumentNullException otherwise; error may be null.
 */
using System;
namespace WelbeBex.Xplat.HTTP
{
public class HTTPExecutorResult
{
	public int StatusCode {
		get;
		private set;
	}

	public HTTPHeaderCollection Headers {
		get;
		private set;
	}

	public byte[] Body {
		get;
		private set;
	}

	public HTTPError Error {
		get;
		private set;
	}

	public HTTPExecutorResult(int statusCode, HTTPHeaderCollection headers, byte[] body, HTTPError error)
	{
		if (headers == null)
			throw new ArgumentNullException("headers");

		if (body == null)
			throw new ArgumentNullException("body");

		StatusCode = statusCode;
		Headers = headers;
		Body = body;
		Error = error;
	}
}
}
