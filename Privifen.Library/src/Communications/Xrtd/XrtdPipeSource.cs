/*
 * Runs a background thread that listens on a named pipe and handles one connection at a time. For
 * each connection it reads bytes until the protocol adapter yields complete requests, dispatches
 * them, writes each response back and then closes the connection. Dispose sets the shared disposed
 * flag and disposes the waiting pipe, which ends the loop.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Threading;
using Privifen.Library.Communications.Xrtd.Adapters;
using Privifen.Library.Tools;

namespace Privifen.Library.Communications.Xrtd
{
	/// <summary>
	/// Serves XRTD requests on the named pipe that the transport names (pipe://./name): one request
	/// and one reply on each connection, as PipeClient.DoRequest sends them.
	/// </summary>
	public class XrtdPipeSource : XrtdSource, IDisposable
	{
		#region Private Data
		private Thread serverThread;
		private NamedPipeServerStream pipe;
		private bool disposed;
		#endregion

		#region Constructors
		public XrtdPipeSource()
		{
		}

		public XrtdPipeSource(string transport)
			: base(transport)
		{
		}
		#endregion

		#region Public Methods
		public string PipeName
		{
			get { return new Uri(Transport).AbsolutePath.Trim('/'); }
		}

		/// <summary>
		/// Returns false at once; the listening goes on in the thread it starts.
		/// </summary>
		public override bool Listen()
		{
			serverThread = new Thread(new ThreadStart(DoListen));
			serverThread.Name = "XrtdPipeSource";
			serverThread.IsBackground = true;
			serverThread.Start();
			return false;
		}

		public void Dispose()
		{
			disposed = true;
			if (pipe != null)
				pipe.Dispose();
		}
		#endregion

		#region Private Methods
		private void DoListen()
		{
			try {DoListenInner();}
			catch (ThreadInterruptedException tiExc)
			{
				Trace.WriteLine(tiExc.ToString());
			}
			catch (Exception exc)
			{
				// Once Dispose has run, the waiting pipe throws; that expected exception is not
				// logged.
				if (!disposed) EventLogUtility.WriteEntry(exc);
			}
		}

		private void DoListenInner()
		{
			pipe = CreatePipe();
			while (!disposed)
			{
				pipe.WaitForConnection();
				NamedPipeServerStream connected = pipe;
				// The next instance waits before this one closes, so a client always finds one.
				pipe = CreatePipe();
				try
				{
					ReceiveRequest(connected, CreateAdapter());
				}
				finally
				{
					connected.Dispose();
				}
			}
		}

		private NamedPipeServerStream CreatePipe()
		{
			return new NamedPipeServerStream(PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
		}

		private void ReceiveRequest(NamedPipeServerStream stream, IProtocolAdapter adapter)
		{
			int numberOfBytesRead;
			byte[] data = new byte[1024];

			// Reads in chunks of 1024 bytes. A zero-byte read means the client closed before
			// sending a full request, and the loop ends without a reply.
			while ((numberOfBytesRead = stream.Read(data, 0, data.Length)) != 0)
			{
				NotifyReceiveBytes(data, numberOfBytesRead);

				XrtdMessageCollection messages = adapter.ProcessData(data, numberOfBytesRead);
				// A null collection means the adapter needs more bytes, so the next chunk is read.
				if (messages == null)
					continue;

				foreach (XrtdRequest request in messages)
				{
					request.Host = "localhost";
					XrtdResponse response = DispatchRequest(request);
					if (response != null)
					{
						response.WriteTo(stream);
						response.Dispose();
					}
				}
				stream.Flush();
				// Each connection carries one exchange: after the first batch of requests is
				// answered the method returns, and the caller disposes the stream.
				return;
			}
		}
		#endregion
	}
}
