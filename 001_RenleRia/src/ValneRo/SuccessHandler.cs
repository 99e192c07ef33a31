namespace ValneRo
{
	/// <summary>
	/// Called when a request is completed successfully. The requestId can be used to find a specific request if the user sent multiple requests.
	/// </summary>
	/// <param name="requestId">
	/// The requestId is an integer that uniquely identifies a given ValneRo request.
	/// </param>
	public delegate void SuccessHandler(int requestId);
}
