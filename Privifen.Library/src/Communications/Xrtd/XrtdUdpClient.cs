/*
 * A UdpClient whose constructors replace the base class's own socket with a new IPv4 datagram
 * socket, set options on it, and bind it before any use. Four of the five constructors allow
 * address reuse, and two of them also size the receive and send buffers. On Windows NT every
 * constructor applies the same socket control code with a zero argument. Send(Stream, ...) splits
 * a stream into datagrams.
 */
using System;
using System.IO;
using System.Text;
using System.Data.Common;
using System.Net;
using System.Net.Sockets;

namespace Privifen.Library.Communications.Xrtd
{
	#region class XrtdUdpClient
	/// <summary>
	/// Represents a UDP client that needs to rebind to a specific port.
	/// </summary>
	public class XrtdUdpClient : UdpClient
	{
		#region Public Methods
		public XrtdUdpClient()
		{
			// The base constructor already made a socket, so it is closed first and only the new
			// one stays open.
			Client.Close();
			Client = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
			// Native code (SIO_UDP_CONNRESET), Windows only
			if (Environment.OSVersion.Platform == PlatformID.Win32NT) Client.IOControl(unchecked((int) 2550136844), BitConverter.GetBytes(0), null);
			// Port 0 lets the system choose a free port, which can be read afterwards from
			// LocalEndPoint.
			Client.Bind(new IPEndPoint(IPAddress.Any, 0));
		}
		public XrtdUdpClient(IPAddress localAddress)
		{
			Client.Close();
			Client = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
			// Native code (SIO_UDP_CONNRESET), Windows only
			if (Environment.OSVersion.Platform == PlatformID.Win32NT) Client.IOControl(unchecked((int) 2550136844), BitConverter.GetBytes(0), null);
			Client.Bind(new IPEndPoint(localAddress, 0));
		}
		/// <summary>
		/// Unlike the other constructors, this one doesn't set ReuseAddress, so its port can't be
		/// shared with another socket in the way the others allow.
		/// </summary>
		public XrtdUdpClient(int port)
		{
			Client.Close();
			Client = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			if (Environment.OSVersion.Platform == PlatformID.Win32NT) Client.IOControl(unchecked((int) 2550136844), BitConverter.GetBytes(0), null);
			Client.Bind(new IPEndPoint(IPAddress.Any, port));
		}
		public XrtdUdpClient(int port, int rxBuffer, int txBuffer)
		{
			Client.Close();
			Client = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
			// Buffer sizes are in bytes. XrtdUdpSource passes 65536 for both.
			Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, rxBuffer);
			Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, txBuffer);
			// Native code (SIO_UDP_CONNRESET), Windows only
			if (Environment.OSVersion.Platform == PlatformID.Win32NT) Client.IOControl(unchecked((int) 2550136844), BitConverter.GetBytes(0), null);
			Client.Bind(new IPEndPoint(IPAddress.Any, port));
		}
		public XrtdUdpClient(IPAddress localAddress, int port, int rxBuffer, int txBuffer)
		{
			Client.Close();
			Client = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
			Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, rxBuffer);
			Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, txBuffer);
			// Native code (SIO_UDP_CONNRESET), Windows only
			if (Environment.OSVersion.Platform == PlatformID.Win32NT) Client.IOControl(unchecked((int) 2550136844), BitConverter.GetBytes(0), null);
			Client.Bind(new IPEndPoint(localAddress, port));
		}
		#endregion

		#region Public Properties
		public Socket Socket
		{
			get {return Client;}
		}
		public IPEndPoint LocalEndPoint
		{
			// The cast holds because every constructor binds the socket to an IPEndPoint.
			get {return (IPEndPoint) Client.LocalEndPoint;}
		}
		#endregion

		/// <summary>
		/// Reads from the stream's current position until Read returns 0, sending each read as its
		/// own datagram, and returns the bytes sent. Example: a 20000-byte stream goes as 8192,
		/// 8192 and 3616 bytes.
		/// </summary>
		public int Send(Stream source, IPEndPoint endPoint)
		{
			byte[] buffer = new byte[8192];
			int numberOfBytesRead;
			int bytesSent = 0;

			while ((numberOfBytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
			{
				bytesSent += Send(buffer, numberOfBytesRead, endPoint);
			}

			return bytesSent;
		}
	}
	#endregion
}
