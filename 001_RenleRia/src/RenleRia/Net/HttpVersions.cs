// HTTP protocol versions of the SDK requests.
namespace RenleRia.Net
{
	public enum HttpVersions
	{
		HttpV09,
		HttpV10,
		HttpV11
	}
}
