/*
 * Each accepted connection is served on its own task. The head is read byte by byte up to the
 * blank line, and the headers are split case-insensitively. Content-Length bytes of body follow,
 * the request is queued, and the reply from respond is written before the connection closes. Port
 * 0 lets the OS pick a free port. Disposing stops the listener, which ends the accept loop.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace WelbeBex.Xplat.Tests;

/// <summary>
/// An HTTP/1.1 server on 127.0.0.1 that answers one request a connection and keeps the requests
/// it saw, so that it can stand as a proxy as well.
/// </summary>
sealed class TestServer : IDisposable
{
	public record Request (string RequestLine, Dictionary<string, string> Headers, byte [] Body);

	readonly TcpListener listener = new TcpListener (IPAddress.Loopback, 0);
	readonly Func<Request, (int Status, string ContentType, byte [] Body)> respond;
	public readonly ConcurrentQueue<Request> Requests = new ();

	public TestServer (Func<Request, (int, string, byte [])> respond)
	{
		this.respond = respond;
		listener.Start ();
		_ = AcceptLoop ();
	}

	public int Port => ((IPEndPoint) listener.LocalEndpoint).Port;
	public string Url => $"http://127.0.0.1:{Port}/";

	async Task AcceptLoop ()
	{
		while (true) {
			TcpClient client;
			try {
				client = await listener.AcceptTcpClientAsync ();
			} catch (Exception) {
				return;
			}
			_ = Task.Run (() => Serve (client));
		}
	}

	void Serve (TcpClient client)
	{
		using (client) {
			var stream = client.GetStream ();
			var head = new List<byte> ();
			// Stops after the blank line; a connection closed before it is dropped without a
			// reply.
			while (head.Count < 4 || !head.TakeLast (4).SequenceEqual ("\r\n\r\n"u8.ToArray ())) {
				var b = stream.ReadByte ();
				if (b < 0)
					return;
				head.Add ((byte) b);
			}
			var lines = Encoding.Latin1.GetString (head.ToArray ()).Split ("\r\n", StringSplitOptions.RemoveEmptyEntries);
			var headers = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase);
			foreach (var line in lines.Skip (1))
				headers [line [..line.IndexOf (':')]] = line [(line.IndexOf (':') + 1)..].Trim ();
			var body = new byte [headers.TryGetValue ("Content-Length", out var length) ? int.Parse (length) : 0];
			stream.ReadExactly (body);
			var request = new Request (lines [0], headers, body);
			Requests.Enqueue (request);

			var (status, contentType, content) = respond (request);
			// Content-Length together with Connection: close tells the client where the reply
			// ends; the reason phrase is always "X".
			stream.Write (Encoding.ASCII.GetBytes ($"HTTP/1.1 {status} X\r\nContent-Type: {contentType}\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n"));
			stream.Write (content);
		}
	}

	public void Dispose ()
	{
		listener.Stop ();
	}
}
