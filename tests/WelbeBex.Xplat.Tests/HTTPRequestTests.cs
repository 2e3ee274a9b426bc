/*
 * Runs HTTPRequest end to end against local TestServer instances, one per case, each giving a
 * fixed reply and recording what it received. The cases cover callbacks, async calls, headers,
 * bodies, typed replies, errors, charsets, proxying, cancellation and the encoding helpers.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Android.Graphics;
using WelbeBex.Xplat.HTTP;
using Xunit;

namespace WelbeBex.Xplat.Tests;

public class HTTPRequestTests
{
	/// <summary>
	/// Every request to this server gets the same status, content type and UTF-8 body; the status
	/// defaults to 200.
	/// </summary>
	static TestServer Serve (string contentType, string body, int status = 200)
	{
		return new TestServer (request => (status, contentType, Encoding.UTF8.GetBytes (body)));
	}

	/// <summary>
	/// A custom reply type whose reversed bytes show that the body reaches it through Deserialize,
	/// so "abc" comes back as "cba".
	/// </summary>
	class Reversed : IHTTPResponseBodyType
	{
		public byte [] Data;

		public void Deserialize (byte [] data)
		{
			Data = data.Reverse ().ToArray ();
		}
	}

	/// <summary>
	/// An executor that calls the handler before Execute returns, and that serves as its own
	/// operation, never cancelled. ExecuteAsync is thus tested with a result that arrives before it
	/// gets the operation back.
	/// </summary>
	class Immediate : IHTTPExecutor, IHTTPOperation
	{
		public string UserAgent => "immediate";
		public bool IsCancelled => false;

		public void Cancel ()
		{
		}

		public IHTTPOperation Execute (HTTPRequest request, Action<HTTPExecutorResult> resultHandler)
		{
			resultHandler (new HTTPExecutorResult (200, new HTTPHeaderCollection (), "now"u8.ToArray (), null));
			return this;
		}
	}

	[Fact]
	public async Task Get_ByCallback_SendsHeadersAndGivesStringAndBytes ()
	{
		using var server = Serve ("text/plain", "hello");
		var text = new TaskCompletionSource<HTTPResult<string>> ();
		var raw = new TaskCompletionSource<HTTPResult<byte []>> ();

		new HTTPRequest (HTTPMethod.GET, server.Url).WithHeader ("X-Test", "1").Execute<string> (text.SetResult);
		new HTTPRequest (HTTPMethod.GET, server.Url).ExecuteRaw (raw.SetResult);

		var result = await text.Task;
		Assert.Null (result.Error);
		Assert.Equal (200, result.Response.StatusCode);
		Assert.Equal ("hello", result.Body);
		Assert.Equal ("hello"u8.ToArray (), (await raw.Task).Body);
		// Both requests reach the same server in either order; only the first carried X-Test,
		// which picks it out.
		var seen = server.Requests.Single (r => r.Headers.ContainsKey ("X-Test"));
		Assert.Equal ("GET / HTTP/1.1", seen.RequestLine);
		Assert.Equal ("1", seen.Headers ["X-Test"]);
		// No User-Agent was set on the request, and the one sent is expected to start with
		// HttpClient's default product token.
		Assert.StartsWith (".NET/System.Net.HttpClient.", seen.Headers ["User-Agent"]);
	}

	[Fact]
	public async Task Post_SendsBodyContentTypeAndBasicAuthorization ()
	{
		using var server = Serve ("text/plain", "");
		var result = await new HTTPRequest (HTTPMethod.POST, server.Url)
			.WithBasicAuthorization ("user", "pass")
			.WithBody (() => new HTTPRequest.Body ("{\"a\":1}"u8.ToArray (), "application/json"))
			.ExecuteRawAsync ();

		Assert.Null (result.Error);
		var seen = Assert.Single (server.Requests);
		Assert.StartsWith ("POST ", seen.RequestLine);
		Assert.Equal ("{\"a\":1}", Encoding.UTF8.GetString (seen.Body));
		Assert.Equal ("application/json", seen.Headers ["Content-Type"]);
		Assert.Equal ("Basic " + Convert.ToBase64String ("user:pass"u8.ToArray ()), seen.Headers ["Authorization"]);

		// A Content-Type header on a request without a body is expected to end in an error;
		// WaitAsync fails the test after 10 s instead of letting a hang block it.
		var misplaced = await new HTTPRequest (HTTPMethod.GET, server.Url).WithHeader ("Content-Type", "text/plain").ExecuteRawAsync ().WaitAsync (TimeSpan.FromSeconds (10));
		Assert.NotNull (misplaced.Error);
	}

	[Fact]
	public async Task TypedReplies_AreParsedOrHandedTheBody ()
	{
		using var objectServer = Serve ("application/json", "{\"s\":\"x\",\"n\":3,\"d\":1.5,\"b\":true,\"z\":null,\"a\":[1,\"y\"],\"o\":{\"k\":false}}");
		var json = (await new HTTPRequest (HTTPMethod.GET, objectServer.Url).ExecuteAsync<JSONObject> ()).Body;
		Assert.Equal ("x", json ["s"]);
		// Integers come back as long, so an int 3 would not compare equal; 1.5 has no Int64 form
		// and becomes a double.
		Assert.Equal (3L, json ["n"]);
		Assert.Equal (1.5, json ["d"]);
		Assert.Equal (true, json ["b"]);
		Assert.Null (json ["z"]);
		Assert.Equal (new JSONArray { 1L, "y" }, json ["a"]);
		Assert.Equal (false, Assert.IsType<JSONObject> (json ["o"]) ["k"]);

		using var arrayServer = Serve ("application/json", "[{\"k\":1},[]]");
		var array = (await new HTTPRequest (HTTPMethod.GET, arrayServer.Url).ExecuteAsync<JSONArray> ()).Body;
		Assert.Equal (1L, Assert.IsType<JSONObject> (array [0]) ["k"]);
		Assert.Empty (Assert.IsType<JSONArray> (array [1]));

		using var bytesServer = Serve ("image/png", "abc");
		Assert.Equal ("abc"u8.ToArray (), (await new HTTPRequest (HTTPMethod.GET, bytesServer.Url).ExecuteAsync<Bitmap> ()).Body.Data);
		Assert.Equal ("cba"u8.ToArray (), (await new HTTPRequest (HTTPMethod.GET, bytesServer.Url).ExecuteAsync<Reversed> ()).Body.Data);
	}

	[Fact]
	public async Task Errors_ForBadJsonStatus400AndUpAndClosedPort ()
	{
		using var badJson = Serve ("application/json", "{\"a\":");
		var malformed = await new HTTPRequest (HTTPMethod.GET, badJson.Url).ExecuteAsync<JSONObject> ();
		Assert.NotNull (malformed.Error);
		Assert.Null (malformed.Body);

		using var arrayJson = Serve ("application/json", "[1]");
		// Valid JSON of the wrong kind, an array where an object is asked for, is an error as
		// well.
		Assert.NotNull ((await new HTTPRequest (HTTPMethod.GET, arrayJson.Url).ExecuteAsync<JSONObject> ()).Error);

		using var missing = Serve ("text/plain", "gone", 404);
		var notFound = await new HTTPRequest (HTTPMethod.GET, missing.Url).ExecuteAsync<string> ();
		Assert.Equal (404, notFound.Error.Code);
		// The test server sends the reason phrase "X", so "Not Found" comes from the status code's
		// standard phrase and not from the wire.
		Assert.Equal ("404 Not Found", notFound.Error.Message);

		// Binding port 0 and stopping at once gives a port that nothing listens on, so the
		// connection is refused and, with no status received, the code stays 0.
		var closed = new TcpListener (IPAddress.Loopback, 0);
		closed.Start ();
		var port = ((IPEndPoint) closed.LocalEndpoint).Port;
		closed.Stop ();
		var refused = await new HTTPRequest (HTTPMethod.GET, $"http://127.0.0.1:{port}/").ExecuteAsync<string> ();
		Assert.NotNull (refused.Error);
		Assert.Equal (0, refused.Response.StatusCode);
	}

	[Fact]
	public async Task TextReply_IsDecodedInItsCharset ()
	{
		// In Latin-1 "é" is the single byte 0xE9, which is not valid UTF-8, so the body reads back
		// as "café" only when decoded in the declared charset.
		using var server = new TestServer (request => (200, "text/plain; charset=iso-8859-1", Encoding.Latin1.GetBytes ("café")));
		var result = await new HTTPRequest (HTTPMethod.GET, server.Url).ExecuteAsync<string> ();
		Assert.Equal ("iso-8859-1", result.Response.Charset);
		Assert.Equal ("café", result.Body);
	}

	[Fact]
	public async Task Proxy_ReceivesTheAbsoluteUrl ()
	{
		using var proxy = Serve ("text/plain", "via proxy");
		// The .invalid host never resolves, so the reply can only come from the proxy, which must
		// see the absolute URL in its request line.
		var request = new HTTPRequest (HTTPMethod.GET, "http://example.invalid/path") { Proxy = new HTTPProxy ("127.0.0.1", proxy.Port) };

		var result = await request.ExecuteAsync<string> ();
		Assert.Equal ("via proxy", result.Body);
		Assert.Equal ("GET http://example.invalid/path HTTP/1.1", Assert.Single (proxy.Requests).RequestLine);
	}

	[Fact]
	public async Task ExecuteAsync_CompletesAndEndsAsCancelledWhenTheTokenIs ()
	{
		using var server = new TestServer (request => {
			// Requests whose line contains "slow" wait 3 s, long past both cancellations below.
			if (request.RequestLine.Contains ("slow"))
				Thread.Sleep (3000);
			return (200, "text/plain", "done"u8.ToArray ());
		});
		Assert.Equal ("done", (await new HTTPRequest (HTTPMethod.GET, server.Url).ExecuteAsync<string> ()).Body);
		Assert.Equal ("now", (await new HTTPRequest (HTTPMethod.GET, server.Url).WithExecutor (new Immediate ()).ExecuteAsync<string> ().WaitAsync (TimeSpan.FromSeconds (10))).Body);

		var whileWaiting = new CancellationTokenSource (200);
		await Assert.ThrowsAsync<TaskCanceledException> (() => new HTTPRequest (HTTPMethod.GET, server.Url + "slow").ExecuteAsync<string> (whileWaiting).WaitAsync (TimeSpan.FromSeconds (10)));

		// A token cancelled before the call must also end the task as cancelled.
		var before = new CancellationTokenSource ();
		before.Cancel ();
		await Assert.ThrowsAsync<TaskCanceledException> (() => new HTTPRequest (HTTPMethod.GET, server.Url + "slow").ExecuteAsync<string> (before).WaitAsync (TimeSpan.FromSeconds (10)));
	}

	[Fact]
	public void Encoding_AndHeaderNames_FollowTheirRules ()
	{
		// Query values turn a space into "+", escape "*" and keep "~"; form values use "%20", keep
		// "*" and escape "~".
		Assert.Equal ("a+b%2A~", HTTPRequest.EncodeQueryStringValue ("a b*~"));
		Assert.Equal ("a%20b*%7E", HTTPRequest.EncodeFormValue ("a b*~"));

		var headers = new HTTPHeaderCollection ();
		headers ["Content-Type"] = "text/plain";
		// Header lookup ignores case, and a missing name gives null rather than throwing.
		Assert.Equal ("text/plain", headers ["content-type"]);
		Assert.Null (headers ["X-Missing"]);
	}
}
