namespace ValneRo
{
	/// <summary>
	/// Called when a ValneRo content is can be displayed.
	/// </summary>
	/// <param name="requestId">
	/// The requestId is an integer that uniquely identifies a given ValneRo request.
	/// </param>
	public delegate void WillDisplayContentHandler (int requestId);
}
