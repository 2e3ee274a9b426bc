using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace WelbeBex.Xplat.HTTP
{
	public class HTTPResponse
	{
		public int StatusCode { get; private set; }
		public HTTPHeaderCollection Headers { get; private set; }
		public byte [] Body { get; private set; }

		public HTTPResponse (int statusCode, HTTPHeaderCollection headers, byte [] body)
		{
			StatusCode = statusCode;
			Headers = headers;
			Body = body;
		}

		/// <summary>
		/// The standard reason phrase of the status code, such as "Not Found" for 404.
		/// </summary>
		public string StatusMessage {
			get {
				using (var message = new HttpResponseMessage ((HttpStatusCode) StatusCode))
					return message.ReasonPhrase;
			}
		}

		/// <summary>
		/// The charset parameter of the Content-Type header, null when there is none.
		/// </summary>
		public string Charset => MediaTypeHeaderValue.TryParse (Headers ["Content-Type"], out var contentType) ? contentType.CharSet : null;
	}
}
