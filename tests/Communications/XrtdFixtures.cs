using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Privifen.Library.Communications.Xrtd;

namespace Privifen.Tests.Communications
{
	/// <summary>An agent of the test's own: keeps what it is sent and answers 200 with "pong".</summary>
	public class RecordingAgent : IXrtdAgent
	{
		public readonly AutoResetEvent Received = new AutoResetEvent(false);
		public XrtdRequest Request;
		public string Body;

		public XrtdResponse DoRequest(XrtdRequest request)
		{
			Request = request;
			Body = request.Body == null ? null : Encoding.ASCII.GetString(((MemoryStream)request.Body).ToArray());
			Received.Set();
			XrtdResponse response = new XrtdResponse();
			response.StatusCode = XrtdStatus.CodeOk;
			// Written by the agent, the body is left at its end.
			response.Body = new MemoryStream();
			response.Body.Write(Encoding.ASCII.GetBytes("pong"), 0, 4);
			return response;
		}

		public XrtdRequest Wait()
		{
			if (!Received.WaitOne(10000))
				throw new TimeoutException("The agent was sent nothing.");
			return Request;
		}
	}

	public static class Net
	{
		public static int FreeTcpPort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public static int FreeUdpPort()
		{
			using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
				return ((IPEndPoint)client.Client.LocalEndPoint).Port;
		}

		/// <summary>Connects as soon as the source, whose thread has just started, listens.</summary>
		public static TcpClient Connect(int port)
		{
			for (int attempt = 0; ; attempt++)
			{
				try { return new TcpClient("127.0.0.1", port); }
				catch (SocketException) { if (attempt == 50) throw; Thread.Sleep(100); }
			}
		}

		/// <summary>Reads what the server sends until it has sent text ending with the given end.</summary>
		public static string ReadUntil(NetworkStream stream, string end)
		{
			StringBuilder text = new StringBuilder();
			byte[] buffer = new byte[4096];
			stream.ReadTimeout = 10000;
			while (!text.ToString().EndsWith(end))
			{
				int read = stream.Read(buffer, 0, buffer.Length);
				if (read == 0) break;
				text.Append(Encoding.ASCII.GetString(buffer, 0, read));
			}
			return text.ToString();
		}

		public static string Send(TcpClient client, string request, string end)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(request);
			client.GetStream().Write(bytes, 0, bytes.Length);
			return ReadUntil(client.GetStream(), end);
		}
	}
}
