/*
 * Accepts TCP connections on the address and port of its Transport URI on a background thread.
 * Each connection is wrapped in an XrtdTcpSession and kept in a table keyed by session ID.
 * Sessions remove themselves when their peer disconnects. Dispose disposes the sessions still
 * listed and then stops the listener, which makes AcceptTcpClient throw and ends the accept loop.
 * All access to the table is locked on its SyncRoot.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Privifen.Library.Communications.Xrtd.Adapters;

namespace Privifen.Library.Communications.Xrtd
{
	/// <summary>
	/// Represents an XML Real-time Display Tunnel based on a TCP transport
	/// source.
	/// </summary>
	public class XrtdTcpSource : XrtdSource, IDisposable
	{
		#region Private Data
		private Thread serverThread;
		private TcpListener server;
		private Hashtable clients = new Hashtable();
		#endregion

		#region Constructors
		public XrtdTcpSource()
		{
		}

		public XrtdTcpSource(string transport)
			: base(transport)
		{
		}
		#endregion
		
		#region Public Methods
		public override bool Listen()
		{
			Uri uri = new Uri(Transport);

			// "localhost" binds to every local interface, not only loopback. Any other host must
			// be a literal IP address, because IPAddress.Parse does no name lookup.
			if (uri.Host == "localhost")
			{
				IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, uri.Port);
				server = new TcpListener(endPoint);
			}
			else
			{
				IPAddress address = IPAddress.Parse(uri.Host);
				server = new TcpListener(address, uri.Port);
			}

			serverThread = new Thread(new ThreadStart(DoListen));
			serverThread.Start();
			return false;
		}
		
		public void Dispose()
		{
			// The table is locked, so the accept thread can't add a session while it is walked.
			lock (clients.SyncRoot)
			{
				System.Collections.IDictionaryEnumerator enumerator = clients.GetEnumerator();
				Console.WriteLine();
				Console.WriteLine("\t-KEY-\t\t\t\t-VALUE-");

				while (enumerator.MoveNext())
				{
					Console.WriteLine("\t{0}\t\t\t\t{1}", enumerator.Key, enumerator.Value);
					Console.WriteLine();

					if (enumerator.Value is IDisposable)
						((IDisposable) enumerator.Value).Dispose();
				}
			}

			if (server != null)
				server.Stop();
		}
		/// <summary>
		/// Forgets a session whose peer has closed its connection.
		/// </summary>
		internal void RemoveSession(XrtdTcpSession session)
		{
			// This lock is shared with the accept thread's Add and with Dispose.
			lock (clients.SyncRoot)
				clients.Remove(session.ID);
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
			catch (System.Exception exc) {Privifen.Library.Tools.EventLogUtility.WriteEntry(exc);}
			catch {Privifen.Library.Tools.EventLogUtility.WriteEntry(System.Threading.Thread.CurrentThread.Name+" thread threw an exception",EventLogEntryType.Error);}
		}
		
		public void DoListenInner()
		{			
			try
			{
				server.Start();
				while (true)
				{
					Console.WriteLine("{0} - Waiting for a connection... ",
						Transport);
					
					XrtdTcpSession session =
						new XrtdTcpSession(server.AcceptTcpClient(), this);
					
					Console.WriteLine("{0} - Connected!", Transport);

					// The key is the session's ID, the same key RemoveSession uses.
					lock (clients.SyncRoot)
						clients.Add(session.ID, session);
				}
			}
			catch (SocketException exc)
			{
				Console.WriteLine("SocketException: {0}", exc);
			}
		}
		#endregion
	}
}
