// HTTP status values of the SDK; HTTP_FAILED is the status GCBaseAction requeues.
namespace RenleRia.Net
{
	public static class GCStatus
	{
		public const int HTTP_FAILED = 599;
	}
}
