namespace Privifen.Library.Communications.Xrtd
{
	/// <summary>
	/// Specifies a custom <see cref="XrtdRequest"/> dispatch function.
	/// </summary>
	/// <param name="agent">Specifies the source dispatching the request.</param>
	/// <param name="request">Specifies the request.</param>
	/// <returns>Returns the response.</returns>
	public delegate XrtdResponse RequestDispatcher(XrtdSource agent, XrtdRequest request);
}
