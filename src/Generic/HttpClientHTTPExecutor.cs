/*
 * Sends an HTTPRequest with HttpClient on a background task and reports status, headers, body and
 * any error to a callback. A static constructor reads the private handler field of a throwaway
 * HttpClient by reflection, so the user agent can name the handler type. Execute reads the same
 * field on each new client to turn on gzip and deflate decompression and to apply the request's
 * proxy. Execute returns an Operation at once; its token goes to SendAsync, and the callback runs
 * on the task's thread once the send finishes or fails.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using WelbeBex.Xplat.HTTP;

namespace WelbeBex.Xplat.Generic;

public class HttpClientHTTPExecutor : IHTTPExecutor
{
	/// <summary>
	/// Name of the handler type found by the static constructor; keeps the placeholder when
	/// reflection finds no handler field.
	/// </summary>
	static string? messageHandlerName = "unknown message handler";

	static HttpClientHTTPExecutor ()
	{
		// Just to figure out what actual handler is in use
		using (var client = new HttpClient ()) {
			var handler = GetHandler (client);
			if (handler is not null)
				messageHandlerName = handler.GetType ().Name;
		}
	}

	/// <summary>
	/// Tries the private field name "handler", then "_handler"; returns null when neither exists or
	/// the value is not an HttpMessageHandler.
	/// </summary>
	static HttpMessageHandler? GetHandler (HttpClient client)
	{
		var field = typeof (HttpMessageInvoker).GetField ("handler", BindingFlags.Instance | BindingFlags.NonPublic);
		if (field == null) {
			field = typeof (HttpMessageInvoker).GetField ("_handler", BindingFlags.Instance | BindingFlags.NonPublic);
		}
		if (field != null)
			return field.GetValue (client) as HttpMessageHandler;
		return null;
	}

	/// <summary>
	/// With an HttpClientHandler found, this reads ".NET/System.Net.HttpClient.HttpClientHandler".
	/// </summary>
	string IHTTPExecutor.UserAgent => ".NET/System.Net.HttpClient." + messageHandlerName;

	IHTTPOperation IHTTPExecutor.Execute (HTTPRequest request, Action<HTTPExecutorResult> resultHandler)
	{
		var op = new Operation ();

		new Task (async () => {
			using (var client = new HttpClient ()) {
				var messageHandler = GetHandler (client);
				if (messageHandler != null) {
					var clientHandler = messageHandler as HttpClientHandler;
					if (clientHandler is not null) {
						clientHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
					}

					// The proxy is applied only when the handler is an HttpClientHandler; with any
					// other handler the request's proxy has no effect.
					if (request.Proxy != null && clientHandler != null) {
						clientHandler.UseProxy = true;
						clientHandler.Proxy = new WebProxy (request.Proxy.Host, request.Proxy.Port);
					}
				}

				HttpMethod? method = null;
				switch (request.Method) {
					case HTTPMethod.GET:
						method = HttpMethod.Get;
						break;
					case HTTPMethod.POST:
						method = HttpMethod.Post;
						break;
					case HTTPMethod.PUT:
						method = HttpMethod.Put;
						break;
					case HTTPMethod.DELETE:
						method = HttpMethod.Delete;
						break;
					case HTTPMethod.PATCH:
						method = new HttpMethod ("PATCH");
						break;

				}
				// URL.AbsoluteUri is used here, which HTTPRequest's constructor makes sure a URL
				// can give.
				var req = new HttpRequestMessage (method, request.URL.AbsoluteUri);

				// statusCode stays 0 until a response arrives, so the catch below reports the
				// exception's HResult for a failed send and the HTTP status for a failure after
				// the response.
				var statusCode = 0;
				var headers = new HTTPHeaderCollection ();
				byte [] body = new byte [0];
				HTTPError? error = null;
				try {
					foreach (var header in request.Headers) {
						// Headers.Add validates names; content headers such as Content-Type throw
						// here and come back as the result's error.
						req.Headers.Add (header.Key, header.Value);
					}

					if (request.BodySerializer != null) {
						var requestBody = request.BodySerializer ();
						req.Content = new ByteArrayContent (requestBody.Data);
						req.Content.Headers.Add ("Content-Type", requestBody.ContentType);
					}

					var response = await client.SendAsync (req, op.Token);
					statusCode = (int) response.StatusCode;
					try {
						body = await response.Content.ReadAsByteArrayAsync ();
					} catch (Exception ex) {
						Log.Warning ("Couldn't parse response body. Perhaps empty? " + (ex.Message ?? ex.ToString ()), null);
					}
					foreach (var kvp in response.Headers.Concat (response.Content.Headers)) {
						// Repeated headers are joined with commas; content headers such as
						// Content-Type are copied with the others.
						headers [kvp.Key] = string.Join (",", kvp.Value);
					}
				} catch (Exception ex) {
					error = new HTTPError (ex.Message, statusCode == 0 ? ex.HResult : statusCode);
				}

				// Also reached after cancellation, since SendAsync then throws and the catch turns
				// that into the result's error.
				resultHandler.Invoke (new HTTPExecutorResult (statusCode, headers, body, error));
			}
		}).Start ();

		return op;
	}

	/// <summary>
	/// The token source itself is the operation: Cancel cancels the token passed to SendAsync, and
	/// IsCancelled reflects it.
	/// </summary>
	private class Operation : CancellationTokenSource, IHTTPOperation
	{
		public bool IsCancelled => IsCancellationRequested;

		void IHTTPOperation.Cancel ()
		{
			Cancel ();
		}
	}
}
