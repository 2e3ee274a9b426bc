/*
 * Builds an HTTP request with fluent setters for headers, basic authorization, a lazily serialized
 * body and the executor, then hands itself to an IHTTPExecutor, which defaults to
 * HttpClientHTTPExecutor. Execute<T> turns the executor's raw result into an HTTPResponse,
 * converts the body to T by type, and derives an error from the status code. It then posts the
 * result to a SynchronizationContext, or calls the handler directly when none is given. The
 * callback and async overloads all run through Execute<T>; the async ones wrap its callback in a
 * TaskCompletionSource.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WelbeBex.Xplat.Generic;

namespace WelbeBex.Xplat.HTTP
{
	public class HTTPRequest
	{
		public HTTPHeaderCollection Headers { get; } = new HTTPHeaderCollection ();
		IHTTPExecutor executor = new HttpClientHTTPExecutor ();

		public HTTPRequest (HTTPMethod method, Uri url)
		{
			// Rejected here because the executor sends URL.AbsoluteUri, which a relative Uri
			// cannot give.
			if (!url.IsAbsoluteUri) throw new ArgumentException ("URL must be absolute.", nameof (url));
			Method = method;
			URL = url;
		}

		public HTTPRequest (HTTPMethod method, string urlString) : this (method, new Uri (urlString, UriKind.Absolute))
		{
		}

		public HTTPMethod Method { get; private set; }
		public Uri URL { get; private set; }

		public IHTTPExecutor Executor {
			get {
				return executor;
			}
			set {
				if (value == null) throw new ArgumentNullException (nameof (value), "Executor cannot be null.");
				executor = value;
			}
		}

		public class Body
		{
			public byte [] Data { get; private set; }
			public string ContentType { get; private set; }

			public Body (byte [] data, string contentType)
			{
				if (data == null) throw new ArgumentNullException (nameof (data));
				if (contentType == null) throw new ArgumentNullException (nameof (contentType));
				Data = data;
				ContentType = contentType;
			}
		}

		/// <summary>
		/// HttpClientHTTPExecutor calls this only while sending, inside its try block, so a throw
		/// from it comes back as the result's error.
		/// </summary>
		public Func<Body> BodySerializer { get; set; }
		public HTTPProxy Proxy { get; set; }

		public HTTPRequest WithHeader (string name, string value)
		{
			if (name == null)
				throw new ArgumentNullException (nameof (name));
			// A null value is stored as an empty string, since the collection's indexer throws on
			// null.
			Headers [name] = value ?? "";
			return this;
		}

		public HTTPRequest WithBasicAuthorization (string username, string password)
		{
			if (username == null)
				throw new ArgumentNullException (nameof (username));
			if (password == null)
				throw new ArgumentNullException (nameof (password));
			// For "user" and "pass" this encodes "user:pass", giving the header "Basic
			// dXNlcjpwYXNz".
			var val = Convert.ToBase64String (Encoding.UTF8.GetBytes (username + ":" + password));
			Headers ["Authorization"] = "Basic " + val;
			return this;
		}

		public HTTPRequest WithBody (Func<Body> bodySerializer)
		{
			BodySerializer = bodySerializer;
			return this;
		}

		public HTTPRequest WithExecutor (IHTTPExecutor executor)
		{
			if (executor == null) throw new ArgumentNullException (nameof (executor), "Executor cannot be null.");
			Executor = executor;
			return this;
		}

		// raw execution, no deserialization
		public IHTTPOperation ExecuteRaw (Action<HTTPResult<byte []>> resultHandler)
		{
			return ExecuteRaw (SynchronizationContext.Current, resultHandler);
		}

		// raw execution, no deserialization
		public IHTTPOperation ExecuteRaw (SynchronizationContext resultContext, Action<HTTPResult<byte []>> resultHandler)
		{
			return Execute<byte []> (resultContext, (result) => {
				// A missing body becomes an empty array, so raw callers never get a null Body.
				resultHandler (new HTTPResult<byte []> (result.Request, result.Response, result.Body ?? new byte [0], result.Error));
			});
		}

		public IHTTPOperation Execute<T> (Action<HTTPResult<T>> resultHandler)
		{
			return Execute (SynchronizationContext.Current, resultHandler);
		}

		public IHTTPOperation Execute<T> (SynchronizationContext resultContext, Action<HTTPResult<T>> resultHandler)
		{
			if (resultHandler == null)
				throw new ArgumentNullException (nameof (resultHandler));

			// The lookup ignores case. The agent stays on the request, so a later executor's agent
			// does not replace it.
			if (!Headers.Contains ("User-Agent"))
				Headers ["User-Agent"] = executor.UserAgent;

			IHTTPOperation op = null;
			// The callback can run before executor.Execute returns, leaving op null; the caller
			// can't have cancelled it yet, so such a result is delivered.
			op = executor.Execute (this, (result) => {
				var response = new HTTPResponse (result.StatusCode, result.Headers, result.Body);

				HTTPError error = result.Error;
				T responseBody = default (T);
				// With no body, responseBody stays default(T) and the type checks are skipped, so
				// an unsupported T is reported only when a body arrives.
				if (result.Body != null && result.Body.Length > 0) {
					// Parse the body

					var responseEncoding = Encoding.UTF8;
					// An unknown charset name keeps UTF-8 and logs a warning.
					var charset = response.Charset;
					if (charset != null) {
						// Parse the string
						try {
							responseEncoding = Encoding.GetEncoding (charset);
						} catch (Exception ex) {
							Log.Warning ($"Couldn't parse response character set '{charset}'.", ex);
						}
					}

					var responseType = typeof (T);
					// The byte array from the executor is handed over as is.
					if (responseType == typeof (byte [])) {
						// Raw bytes data? OK.
						responseBody = (T) (object) result.Body;
					} else if (responseType == typeof (string)) {
						// String data? OK.
						responseBody = (T) (object) responseEncoding.GetString (result.Body, 0, result.Body.Length);
					} else if (responseType == typeof (JSONObject)) {
						// JSON object data? OK.
						try {
							responseBody = (T) (object) JSONObject.Parse (result.Body, responseEncoding);
						} catch (Exception ex) {
							// A parse failure becomes the error only when the transport reported
							// none.
							if (result.Error == null)
								error = new HTTPError (ex.Message, ex.HResult);
						}
					} else if (responseType == typeof (JSONArray)) {
						// JSON array data? OK.
						try {
							responseBody = (T) (object) JSONArray.Parse (result.Body, responseEncoding);
						} catch (Exception ex) {
							if (result.Error == null)
								error = new HTTPError (ex.Message, ex.HResult);
						}
					} else if (responseType == typeof (Android.Graphics.Bitmap)) {
						// Android image data? OK.
						responseBody = (T) (object) Android.Graphics.BitmapFactory.DecodeByteArray (result.Body, 0, result.Body.Length, null);
					} else if (responseType.GetTypeInfo ().ImplementedInterfaces.Contains (typeof (IHTTPResponseBodyType))) {
						// Any other known data type? OK.
						var bodyInstance = (Activator.CreateInstance<T> ()) as IHTTPResponseBodyType;
						bodyInstance.Deserialize (result.Body);
						responseBody = (T) (object) bodyInstance;
					} else {
						// Handed to the result handler as the error, since a throw here would end
						// on the executor's thread and the handler would never be called.
						error = new HTTPError ("Invalid responseBodyType passed. Types must be one of: String, JSONObject, JSONArray, Android.Graphics.Bitmap, or any type implementing the IHTTPResponseBodyType interface.");
					}
				}

				// For example, 404 with no earlier error gives the message "404 " plus the status
				// message, with code 404.
				if (error == null && response.StatusCode >= 400)
					error = new HTTPError ($"{response.StatusCode} {response.StatusMessage}", response.StatusCode);

				// Once the operation is cancelled, the result is dropped and the handler is not
				// called.
				if (op == null || !op.IsCancelled) {
					if (resultContext != null) {
						// Post runs the handler later on the context's thread; both branches build
						// the same result.
						resultContext.Post ((a) => {
							resultHandler (new HTTPResult<T> (this, response, responseBody, error));
						}, null);
					} else {
						resultHandler (new HTTPResult<T> (this, response, responseBody, error));
					}
				} else {
					if (op == null) {
						var stacktrace = "null";
						try {
							stacktrace = Environment.StackTrace;
						}
						catch {
						}
						Log.Warning ($"HTTPRequest operation is null. URL: {URL}\nStack trace:\n{stacktrace}", null);
					}
				}
			});

			return op;
		}

		// raw execution, no deserialization
		public async Task<HTTPResult<byte []>> ExecuteRawAsync ()
		{
			return await ExecuteRawAsync (null);
		}

		// raw execution, no deserialization
		public async Task<HTTPResult<byte []>> ExecuteRawAsync (CancellationTokenSource cancellationTokenSource)
		{
			var result = await ExecuteAsync<byte []> (cancellationTokenSource);
			return new HTTPResult<byte []> (result.Request, result.Response, result.Body ?? new byte [0], result.Error);
		}

		public async Task<HTTPResult<T>> ExecuteAsync<T> ()
		{
			return await ExecuteAsync<T> (null);
		}

		public async Task<HTTPResult<T>> ExecuteAsync<T> (CancellationTokenSource cancellationTokenSource)
		{
			var wrapperTask = new TaskCompletionSource<HTTPResult<T>> ();
			IHTTPOperation op = null;

			if (cancellationTokenSource != null) {
				// A cancel ends the awaited task as cancelled, since a cancelled op never calls
				// back; one that comes before op is assigned cancels op below.
				cancellationTokenSource.Token.Register (() => {
					if (op != null)
						op.Cancel ();
					wrapperTask.TrySetCanceled ();
				});
			}

			// Uses the current SynchronizationContext.
			op = Execute<T> ((result) => {
				wrapperTask.TrySetResult (result);
			});
			// This also covers a source that was cancelled before the call, whose registration ran
			// at once while op was still null.
			if (cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested)
				op.Cancel ();

			// A cancelled wrapper makes this await throw TaskCanceledException.
			return await wrapperTask.Task;
		}

		/// <summary>
		/// With the defaults, "a b~*" becomes "a+b%7E*" from EncodeFormValue and then "a+b~%2A"
		/// here.
		/// </summary>
		public static string EncodeQueryStringValue (string value, bool percentEncodeSpace = false)
		{
			if (value == null)
				return "";

			var result = EncodeFormValue (value, !percentEncodeSpace);
			result = result.Replace ("%7E", "~");
			result = result.Replace ("*", "%2A");

			return result;
		}

		public static string EncodeFormValue (string value, bool plusForSpace = false)
		{
			if (value == null)
				return "";

			// From OAuth Core spec, this is the preferred character encode.
			var MAX_SEGMENT_LENGTH = 65520;
			var sb = new StringBuilder ();
			var numChunks = value.Length / MAX_SEGMENT_LENGTH;
			for (var i = 0; i <= numChunks; i++) {
				if (i < numChunks)
					sb.Append (Uri.EscapeDataString (value.Substring (MAX_SEGMENT_LENGTH * i, MAX_SEGMENT_LENGTH)));
				else
					sb.Append (Uri.EscapeDataString (value.Substring (MAX_SEGMENT_LENGTH * i)));
			}
			var escaped = sb.ToString ();

			// Form encoding writes "~" as "%7E" and leaves "*" literal, whichever way
			// EscapeDataString treated them.
			escaped = escaped.Replace ("~", "%7E");
			escaped = escaped.Replace ("+", "%2B");
			escaped = escaped.Replace ("%2A", "*");

			if (plusForSpace) {
				escaped = escaped.Replace ("%20", "+");
			}

			return escaped;
		}
	}
}
