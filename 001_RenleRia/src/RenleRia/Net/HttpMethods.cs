// HTTP methods of the SDK requests.
namespace RenleRia.Net
{
	public enum HttpMethods
	{
		GET,
		POST,
		HEAD,
		PUT,
		DELETE,
		PATCH,
		OPTIONS,
		CONNECT,
		TRACE
	}
}
