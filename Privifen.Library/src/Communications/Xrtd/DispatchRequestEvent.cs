namespace Privifen.Library.Communications.Xrtd
{
	/// <summary>
	/// Specifies a callback delegate for when XrtdSource has dispatched a request/response.
	/// 
	/// To access the current response, either inspect the response value or look at 
	/// XrtdResponse.Last.  If something else gets in before you, your spot in XrtdResponse.Last
	/// may have changed.
	/// </summary>
	/// <param name="agent">The agent handling the dispatch.</param>
	/// <param name="request">The request being handled.</param>
	/// <param name="response">The response to the request.</param>
	public delegate void DispatchRequestEvent(XrtdSource agent, XrtdRequest request, XrtdResponse response);
}
