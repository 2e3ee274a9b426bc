/*
 * Lists the HTTP verbs that an HTTPRequest can be built with.
 */
namespace WelbeBex.Xplat.HTTP
{
	public enum HTTPMethod
	{
		GET,
		POST,
		PUT,
		DELETE,
		PATCH,
	}
}
