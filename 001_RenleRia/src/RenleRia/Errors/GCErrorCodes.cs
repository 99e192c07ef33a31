// Error codes the SDK reports to its listeners; NoErr is the one success value.
namespace RenleRia.Errors
{
	public enum GCErrorCodes : int
	{
		NoErr = 0,
		NullOrEmptyParameter = 1,
		ObjectNotErrorCode = 2,
		ObjectNotHashtable = 3,
		MalformedJSON = 4,
		PossibleForgedResponse = 5,
		ServerInvalidParams = 6,
		ServerTimeoutUnreachable = 7,
		UknownServerError = 8
	}
}
