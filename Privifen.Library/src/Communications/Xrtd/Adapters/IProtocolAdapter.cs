using System.IO;

namespace Privifen.Library.Communications.Xrtd.Adapters
{
	/// <summary>
	/// Defines the standard protocol adapter interface.
	/// </summary>
	public interface IProtocolAdapter
	{
		/// <summary>
		/// Creates a new <see cref="XrtdRequest"/> object from the specified data.
		/// </summary>
		/// <param name="message">Specifies the byte array containing the message.</param>
		/// <returns>Returns the Xrtd request object.</returns>
		XrtdRequest ProcessMessage(byte[] message);

		/// <summary>
		/// Creates a new <see cref="XrtdRequest"/> object from the specified data.
		/// </summary>
		/// <param name="message">Specifies the memory stream containing the message.</param>
		/// <returns>Returns the Xrtd request object.</returns>
		XrtdRequest ProcessMessage(Stream message);

		/// <summary>
		/// Paeses the data received from the transport layer (NamedPipes, UDP, TCP, etc.).
		/// </summary>
		/// <param name="data">Specifies the data received.</param>
		/// <param name="bytes">Specifies the number of bytes to process.</param>
		/// <returns>Returns an Xrtd Message Colleciton containing the requests.</returns>
		XrtdMessageCollection ProcessData(byte[] data, int bytes);
	}
}
