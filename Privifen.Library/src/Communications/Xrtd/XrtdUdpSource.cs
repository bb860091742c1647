/*
 * Listens for XRTD datagrams on the port of its Transport URI, and joins the multicast group when
 * that URI names a multicast address. A background thread receives each datagram, reports its
 * bytes and passes it to one protocol adapter. Every resulting request is stamped with the
 * sender's and local endpoints and dispatched through the base class, and any response goes back
 * to the sender as one datagram. Dispose leaves the group and closes the client, which ends the
 * receive thread. Equality and hashing compare ToString case-insensitively.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Globalization;
using Privifen.Library.Communications.Xrtd.Adapters;
using Privifen.Library.Tools;

namespace Privifen.Library.Communications.Xrtd
{
	#region class XrtdUdpSource
	public class XrtdUdpSource : XrtdSource, IDisposable
	{
		#region Constants
		private const int timeToLive = 255;	// maximum hops for a multicast packet
		#endregion
	
		#region Private Data
		private Thread serverThread;
		
		private IPAddress localAddress = IPAddress.Any;
		private XrtdUdpClient client;
		private int packetCount;
		private IPAddress multicastAddress;
		IProtocolAdapter adapter;
		#endregion

		#region Constructors
		public XrtdUdpSource()
		{
		}

		public XrtdUdpSource(string transport)
			: base(transport)
		{
		}
		#endregion
		
		#region Public Properties
		public IPAddress LocalAddress
		{
			get {return localAddress;}
			set {localAddress = value;}
		}

		public static bool IsMulticastAddr ( IPAddress hostIp )
		{
			if ( hostIp == null ) return false;
			byte[] ipbytes = hostIp.GetAddressBytes();
			if ( ipbytes[0] >= 224 && ipbytes [0] <= 239 ) return true;
			return false;
		}

		public static bool IsBroadcastAddr ( IPAddress hostIp )
		{
			if ( hostIp == null ) return false;
			byte[] ipbytes = hostIp.GetAddressBytes();
			if ( ipbytes[0] == 255 ) return true;
			return false;
		}
		#endregion

		#region Public Methods
		public override bool Listen()
		{
			// Create a protocol adapter
			adapter = CreateAdapter();

			Uri uri = new Uri(Transport);
			// The socket is bound to LocalAddress and the URI's port with 64 KB buffers. The URI
			// host is used only to decide whether to join a multicast group.
			client = new XrtdUdpClient(LocalAddress, uri.Port, 65536, 65536);


			IPAddress hostAddress = ResolveAddress(uri.Host);
			if ( IsMulticastAddr (hostAddress ) )
			{
				multicastAddress = hostAddress;
				client.JoinMulticastGroup(hostAddress, timeToLive);
			}

			serverThread = new Thread(new ThreadStart(DoListen));
			serverThread.Name = "XrtdUdpSource";
			serverThread.Start();
			return false;
		}

		public void Dispose()
		{
			try
			{
				// The group is dropped while the client is still open, before Close. All
				// exceptions are swallowed.
				if (adapter is IDisposable)
					((IDisposable) adapter).Dispose();
				if (multicastAddress != null)
				{
					client.DropMulticastGroup(multicastAddress);
					multicastAddress = null;
				}
				if (client != null)
				{
					// Closing the client makes the blocked Receive throw, which ends
					// DoListenInner.
					client.Close();
				}
			}
			catch {}
		}
		#endregion

		#region Private Methods
		private void DoListen()
		{
			try {DoListenInner();}
			catch (ThreadInterruptedException tiExc)
			{
				System.Diagnostics.Trace.WriteLine(tiExc.ToString());
			}
			catch (System.Exception exc) {EventLogUtility.WriteEntry(exc);}
			catch {EventLogUtility.WriteEntry(System.Threading.Thread.CurrentThread.Name+" thread threw an exception",EventLogEntryType.Error);}
		}
		
		/// <summary>
		/// Runs until Receive throws, for example when Dispose closes the client; the outer catch
		/// then ends the thread. A datagram whose handling throws is dropped.
		/// </summary>
		public void DoListenInner()
		{			
			try
			{
				byte[] data;
				// Receive overwrites endPoint with each datagram's sender, so replies go to
				// whoever sent the current datagram.
				IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);

				while (true)
				{
					// Wait for data.
					data = client.Receive(ref endPoint);
					try
					{
						packetCount++;
						NotifyReceiveBytes(data, data.Length);
						// Process the data.
						XrtdMessageCollection messages = adapter.ProcessData(data, data.Length);
						// Do anything with the received requests?
						if (messages != null)
						{
							foreach (XrtdRequest request in messages)
							{
								request.From = "udp://" + endPoint.ToString();
								request.SetRemoteIpEndPoint(endPoint);
								request.LocalHost = "udp://" + client.LocalEndPoint.ToString();
								request.AsyncRemoteHost = "udp://" +
									endPoint.Address + ":" + client.LocalEndPoint.Port;

								XrtdResponse response = DispatchRequest(request);
								if (response != null)
								{
									MemoryStream reply = new MemoryStream();
									// A reply longer than one UDP datagram can hold makes Send
									// throw, and the catch below handles it.
									response.WriteTo(reply);
									byte[] replyBytes = reply.ToArray();
									// The whole reply, its headers as ASCII and then its body, goes
									// back to the exact endpoint the request came from.
									client.Send(replyBytes, replyBytes.Length, endPoint);
									response.Dispose();
									response = null;
								}
							}
						}
					}
					catch (System.Exception exc)
					{
						// One datagram that can't be handled is dropped, with whatever the adapter
						// held, and the loop goes on to the next.
						Console.WriteLine(exc.Message);
						adapter = CreateAdapter();
					}
				}
			}
			catch (System.Exception exc)
			{
				Console.WriteLine(exc.Message);
			}
		}

		public static bool operator==(XrtdUdpSource xrtdSourceA, XrtdUdpSource xrtdSourceB)
		{
			// Object.Equals deals with nulls and same references first, then calls the Equals
			// override below.
			return Object.Equals(xrtdSourceA, xrtdSourceB);
		}
			
		public static bool operator!=(XrtdUdpSource xrtdSourceA, XrtdUdpSource xrtdSourceB)
		{
			return ! Object.Equals(xrtdSourceA, xrtdSourceB);
		}
		
		public override bool Equals(object compare)
		{
			if (compare == null)
				return false;
			// Equal when the ToString texts match ignoring case, so any object with the same text
			// compares equal.
			if (String.Compare(this.ToString(), compare.ToString(), true, System.Globalization.CultureInfo.InvariantCulture) == 0 )
				return true;
			return false;
		}

		public override int GetHashCode()
		{
			// Lower-casing with the invariant culture gives the same hash to sources that Equals
			// treats as equal.
			return this.ToString().ToLower(CultureInfo.InvariantCulture).GetHashCode();
		}

		public override string ToString()
		{
			// The base description plus ", " and LocalAddress, so sources that differ only in
			// local address are unequal.
			StringBuilder sb = new StringBuilder(base.ToString());
			sb.Append(", ");
			sb.Append(LocalAddress.ToString());
			return sb.ToString();
		}
		#endregion
	}
	#endregion
}
