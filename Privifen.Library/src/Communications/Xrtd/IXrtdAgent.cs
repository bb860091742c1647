namespace Privifen.Library.Communications.Xrtd
{
	/// <summary>
	/// Defines the interface for an XrtdSource agent.
	/// </summary>
	public interface IXrtdAgent
	{
		/// <summary>
		/// Process an XRTD request.
		/// </summary>
		/// <param name="request">Specifies the request.</param>
		/// <returns>Returns the response.</returns>
		XrtdResponse DoRequest(XrtdRequest request);
	}
}
