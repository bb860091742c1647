namespace Privifen.Library.Communications.Xrtd
{
	/// <summary>
	/// Specifies a callback for when data has been received on the transport.
	/// </summary>
	/// <param name="data">Specifies the data.</param>
	/// <param name="size">Specifies the data size.</param>
	public delegate void ReceiveBytesEvent(byte[] data, int size);
}
