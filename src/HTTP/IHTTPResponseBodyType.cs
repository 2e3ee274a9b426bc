namespace WelbeBex.Xplat.HTTP
{
	/// <summary>
	/// A caller's reply type: HTTPRequest creates it and hands it the body bytes.
	/// </summary>
	public interface IHTTPResponseBodyType
	{
		void Deserialize (byte [] data);
	}
}
