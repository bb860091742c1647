/*
 * Serves one accepted TCP connection. The constructor starts a receive thread that reads chunks of
 * up to 1024 bytes, reports them to the owning source and feeds them to a protocol adapter made by
 * that source. Each resulting request is dispatched through the source, and any response is
 * written back on the same stream. A telnet-scheme source first gets a text banner with the
 * assembly name and version. When the peer closes, the session disposes itself and leaves the
 * source's table.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Net.Sockets;
using System.Threading;
using Privifen.Library.Communications.Xrtd.Adapters;

namespace Privifen.Library.Communications.Xrtd
{
	public class XrtdTcpSession : IDisposable
	{
		#region Private Data
		private TcpClient client;
		private Thread receiveThread;
		static uint nextID;
		private uint id;
		private XrtdTcpSource source;
		private NetworkStream netStream;
		private IProtocolAdapter adapter;
		#endregion

		#region Constructors
		public XrtdTcpSession(TcpClient client, XrtdTcpSource source)
		{
			this.source = source;

			// Create a protocol adapter
			this.adapter = source.CreateAdapter();

			// IDs come from a static counter shared by all sessions, starting at 1, and are the
			// key in the source's table.
			id = ++nextID;
			this.client = client;
			netStream = client.GetStream();
			// The thread starts last because ReceiveData reads netStream, source and adapter,
			// which must already be set.
			receiveThread = new Thread(new ThreadStart(_ReceiveData));
			receiveThread.Start();			
		}
		#endregion

		public void Dispose()
		{
			// Any exception from closing is swallowed, so Dispose doesn't throw.
			try
			{
				if (adapter is IDisposable)
					((IDisposable) adapter).Dispose();

				if (netStream != null)
				{
					netStream.Close();
				}
				netStream = null;

				if (client != null)
				{
					client.Close();
				}
				client = null;
			}
			catch {}
		}

		public long ID
		{
			get {return id;}
		}

		private void _ReceiveData()
		{
			// Interruption is traced, and other exceptions that escape go to the event log.
			try {ReceiveDataInner();}
			catch (ThreadInterruptedException tiExc)
			{
				System.Diagnostics.Trace.WriteLine(tiExc.ToString());
			}
			catch (System.Exception exc) {Privifen.Library.Tools.EventLogUtility.WriteEntry(exc);}
			catch {Privifen.Library.Tools.EventLogUtility.WriteEntry(System.Threading.Thread.CurrentThread.Name+" thread threw an exception",EventLogEntryType.Error);}
		}
		
		private void ReceiveDataInner()
		{
			try
			{
				ReceiveData();
			}
			catch (Exception failure)
			{
				Console.WriteLine(failure.StackTrace);
			}
		}

		private void ReceiveData()
		{
			if (!netStream.CanRead)
				return;

			int numberOfBytesRead;
			byte[] data = new byte[1024];
		
			if (source.Scheme == XrtdScheme.Telnet)
			{
				StringBuilder banner = new StringBuilder();
				AssemblyName ai = Assembly.GetExecutingAssembly().GetName();
				banner.Append(ai.Name);
				banner.Append("\t");
				banner.Append(ai.Version.ToString());
				banner.Append("\r\nCopyright Privifen, Inc.\r\n\r\n");
				byte[] bytes = Encoding.ASCII.GetBytes(banner.ToString());
				netStream.Write(bytes, 0, bytes.Length);
			}

			// Read returns 0 once the peer shuts down its side, which ends the loop. The byte
			// count is passed on because the buffer is reused and only its first numberOfBytesRead
			// bytes are new.
			while ((numberOfBytesRead = netStream.Read(data, 0, data.Length)) != 0)
			{
				// Notify anyone who cares about bytes received.
				source.NotifyReceiveBytes(data, numberOfBytesRead);

				// Create a request from the data that was received.
				XrtdMessageCollection messages = adapter.ProcessData(data, numberOfBytesRead);

				// Do anything with the received request?
				if (messages != null)
				{
					foreach (XrtdRequest request in messages)
					{
						OnCaptureRequest(request);
					}
				}
			}

			// The peer has closed the connection: this side closes it too and leaves the source's
			// table.
			Dispose();
			source.RemoveSession(this);
		}

		private void OnCaptureRequest(XrtdRequest request)
		{
			if (request == null)
				return;
	
			// As in the agents, the host is rewritten to "localhost" before dispatch.
			request.Host = "localhost";

			XrtdResponse response = source.DispatchRequest(request);
			if (response != null)
			{
				try
				{
					SendResponse(netStream, response);
				}
				finally
				{
					// The response is disposed even when writing it throws, and that exception
					// then ends the receive loop.
					response.Dispose();
				}
				response = null;
			}
		}

		private void SendResponse(NetworkStream stream, XrtdResponse response)
		{
			// Send the headers
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(response.ToString());
			stream.Write(bytes, 0, bytes.Length);

			// Send the body, if any
			if (response.Body != null)
			{
				// The body is streamed from its start in 4096-byte chunks after the headers.
				response.Body.Position = 0;
				// Example: a 10000-byte body goes out as writes of 4096, 4096 and 1808 bytes.
				long bytesLeft = response.Body.Length;
				if (bytesLeft > 0)
				{
					int nread = 0;
					bytes = new byte[4096];
					while (bytesLeft > 0)
					{
						nread = response.Body.Read(bytes, 0, bytes.Length);
						stream.Write(bytes, 0, nread);
						bytesLeft -= nread;
					}
				}
			}
		}

		private void SendResponse(NetworkStream stream, string response)
		{
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(response);
			stream.Write(bytes, 0, bytes.Length);
		}

		private void SendResponse(NetworkStream stream, byte[] data, int length)
		{
			stream.Write(data, 0, length);
		}
	}
}
