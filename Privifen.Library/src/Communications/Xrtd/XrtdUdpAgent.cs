/*
 * Sends an XRTD request as UDP datagrams from a short-lived client bound to LocalAddress on a
 * system-chosen port. The request's ASCII text goes first, then its body in chunks. No reply is
 * awaited: the returned response is built locally with the OK status, and any failure is only
 * traced.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Text;

namespace Privifen.Library.Communications.Xrtd
{
	public class XrtdUdpAgent : IXrtdAgent
	{
		#region Private Data
		private IPAddress localAddress = IPAddress.Any;
		#endregion

		#region Constructors
		public XrtdUdpAgent()
		{ }

		public XrtdUdpAgent(IPAddress localAddress)
		{
			this.LocalAddress = localAddress;
		}
		#endregion

		public IPAddress LocalAddress
		{
			get {return localAddress;}
			set {localAddress = value;}
		}

		public XrtdResponse DoRequest(XrtdRequest request)
		{
			XrtdResponse response = new XrtdResponse();
			response.StatusCode = XrtdStatus.CodeOk;
			response.StatusDescription = XrtdStatus.StatusMessage(response.StatusCode);

			try 
			{
				Uri uri = new Uri(request.Host);
				// The Host is rewritten only after its host and port have been taken from the URI,
				// so the sent text carries "localhost".
				request.Host = "localhost";

				using (XrtdUdpClient client = new XrtdUdpClient(LocalAddress ))
				{
					IPAddress destAddr = XrtdSource.ResolveAddress(uri.Host);
					IPEndPoint remoteEP = new IPEndPoint(destAddr, uri.Port);

					byte[] bytes = Encoding.ASCII.GetBytes(request.ToString());
					// sendBytes counts only this header datagram, so body bytes are left out of
					// the traced total.
					int sendBytes = client.Send(bytes, bytes.Length, remoteEP);
					// The body follows from its start as separate datagrams of at most 8192 bytes
					// each, after the header datagram.
					if ( request.Body != null )
					{
						request.Body.Position = 0;
						client.Send ( request.Body, remoteEP );
					}
					string msg = String.Format ( "INFO: XrtdUdpAgent.DoRequest() sent {0} bytes to {1}:{2}", 
						sendBytes , destAddr, uri.Port );
					System.Diagnostics.Trace.WriteLine(msg);
				}
			}
			catch (Exception failure)
			{
				System.Diagnostics.Trace.WriteLine("ERROR: XrtdUdpAgent.DoRequest() failed -> " + failure.Message );
			}
			return response;
		}
	}
}
