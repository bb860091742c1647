namespace Privifen.Library.Communications.Xrtd
{
	/// <summary>
	/// Specifies an XRTD scheme used in determining a transport and agent source.
	/// </summary>
	public enum XrtdScheme
	{
		/// <summary>
		/// Use the standard in and standard out transport.
		/// </summary>
		Terminal,

		/// <summary>
		/// Use the standard Telnet transport.
		/// </summary>
		Telnet,

		/// <summary>
		/// Use the standard Socket transport.
		/// </summary>
		Tcp,

		/// <summary>
		/// Use the standard UDPSocket transport.
		/// </summary>
		Udp,

		/// <summary>
		/// Use the standard Http transport.
		/// </summary>
		Http,

		/// <summary>
		/// Use the standard MailSlot transport.
		/// </summary>
		Wmsg,

		/// <summary>
		/// Use the standard NamedPipe transport.
		/// </summary>
		Pipe,

		/// <summary>
		/// Use the standard Serial transport.
		/// </summary>
		Rs232
	}
}
