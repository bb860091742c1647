/*
 * Sends an XRTD request over a new TCP connection to the host and port parsed from the request's
 * Host. It returns a response built locally with the OK status, and nothing is read back from the
 * connection.
 */
using System;
using System.Net.Sockets;

namespace Privifen.Library.Communications.Xrtd
{
	public class XrtdTcpAgent : IXrtdAgent
	{
		public XrtdTcpAgent()
		{ }

		public XrtdResponse DoRequest(XrtdRequest request)
		{
			Uri uri = new Uri(request.Host);
			// Host is rewritten after its address is taken, so the written request carries
			// "localhost".
			request.Host = "localhost";

			using (TcpClient client = new TcpClient(uri.Host, uri.Port))
			{
				return DoRequest(client, request);
			}
		}

		public static XrtdResponse DoRequest(TcpClient client, XrtdRequest request)
		{
			XrtdResponse response = new XrtdResponse();
			response.StatusCode = XrtdStatus.CodeOk;
			response.StatusDescription = XrtdStatus.StatusMessage(response.StatusCode);

			try
			{
				request.WriteTo(client.GetStream());
			}
			catch (Exception failure)
			{
				System.Console.WriteLine(failure.Message);
			}
			return response;
		}

		public string Target { get { return null; } }
	}
}
