/*
 * Carries one finished request: the request itself, which must not be null, its response, the body
 * converted to T, and any error, created only inside this assembly.
 */
using System;

namespace WelbeBex.Xplat.HTTP
{
	public class HTTPResult<T> {
		public HTTPRequest Request { get; private set; }
		public HTTPResponse Response { get; private set; }
		public T Body { get; private set; }
		public HTTPError Error { get; private set; }

		internal HTTPResult (HTTPRequest request, HTTPResponse response, T body, HTTPError error)
		{
			if (request == null) throw new ArgumentNullException (nameof (request));
			Request = request;
			Response = response;
			Body = body;
			Error = error;
		}
	}
}
