using System;
using System.Net;

namespace WelbeBex.Xplat.HTTP;

public class HTTPProxy : IWebProxy {
	public string Host { get; set; }
	public int Port { get; set; }

	public HTTPProxy (string host, int port)
	{
		Host = host;
		Port = port;
	}

	Uri IWebProxy.GetProxy (Uri destination)
	{
		return new Uri ("http://" + Host + ":" + Port);
	}

	/// <summary>
	/// No host bypasses the proxy.
	/// </summary>
	bool IWebProxy.IsBypassed (Uri host)
	{
		return false;
	}

	ICredentials IWebProxy.Credentials {
		get => throw new NotImplementedException ();
		set => throw new NotImplementedException ();
	}
}
