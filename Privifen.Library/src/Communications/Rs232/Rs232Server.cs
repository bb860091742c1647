using System;
using System.Threading;

namespace Privifen.Library.Communications.Rs232
{
	/// <summary>
	/// Serial port that reads on a worker thread and passes each chunk to the callback, writing
	/// back any non-empty reply.
	/// </summary>
	public class Rs232Server : Rs232Port
	{
		// Private Constants
		private const int defaultReadBufferSize = 10000;

		// Private Data
		private Thread thread;
		private ManualResetEvent exitEvent;
		private DataReceivedHandler dataReceivedCallback;
		private int readBufferSize = defaultReadBufferSize;

		public Rs232Server(DataReceivedHandler callback)
		{
			this.dataReceivedCallback = callback;
		}

		/// <summary>
		/// Stop runs first so the worker thread has left ReadFile before the base class releases
		/// the port.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					Stop();
				}
				// Base class implementation disposes
			}
			
			base.Dispose (disposing);
		}

		public int ReadBufferSize
		{
			get {return readBufferSize;}
			set {readBufferSize = value;}
		}

		// Public Methods
		public void SetCallback(DataReceivedHandler callback)
		{
			if (callback == null)
				throw new ArgumentNullException("callback", "Callback cannot be null.");

			dataReceivedCallback = callback;
		}

		/// <summary>
		/// Do NOT call Open() on this class. This call is
		/// forbidden. Use Start() and Stop() instead.
		/// </summary>
		public new void Open()
		{
			throw new InvalidOperationException("Do not call Open() on Rs232Server. Must call Start()");
		}

		/// <summary>
		/// Starts the Rs232Server on a worker thread.
		/// </summary>
		public void Start()
		{
			// Stopping first lets Start be called again and restart cleanly on a freshly opened
			// port.
			Stop();
			
			// We need to call the base implementation of Open()
			// because our override would
			// prevent anyone else from calling it.
			base.Open();
			
			exitEvent = new ManualResetEvent(false);
			thread = new Thread(new ThreadStart(ThreadProc));
			thread.Name = "Rs232ServerThread";
			thread.Priority = ThreadPriority.AboveNormal;
			thread.Start();
		}

		/// <summary>
		/// Stops the Rs232Server.
		/// </summary>
		public void Stop()
		{
			// Tell the thread to stop
			if (IsStarted)
			{
				exitEvent.Set();
			}

			// Order matters: signal exit, purge, then close the handle so a blocked ReadFile
			// returns and the thread can see the event.
			Purge();
			
			// This closes the port handle forcing the thread
			// to exit ReadFile().
			Close();
			
			// Wait for the thread to exit.
			if (IsStarted)
			{
				// Waits 5 seconds, then interrupts and waits 500 ms more. The thread field is
				// cleared once the thread has exited, so IsStarted stays true only if the thread
				// would not stop.
				if (!thread.Join(5 * 1000))
				{
					thread.Interrupt();
					if (! thread.Join(500))
					{
						LogTrace.WriteLine(thread.Name+" thread failed to exit","Rs232Server.Stop()");
						return;
					}
				}

				// thread object is now invalid
				this.thread = null;
				if (exitEvent != null)
				{
					exitEvent.Close();
					exitEvent = null;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the Rs232Server is started.
		/// </summary>
		/// <remarks>
		/// Returns true if Start() was called or false if Stop() was called.
		/// </remarks>
		public bool IsStarted { get { return thread != null; } }

		//-----------------------------------------------------------
		// Private Member Methods
		//-----------------------------------------------------------
		private void HandleReadData(byte[] buffer, int bytesRead)
		{
			if (dataReceivedCallback == null)
			{
				LogTrace.WriteLine("Callback not set","Rs232Server.HandleReadData()");
				return;
			}

			LogTrace.WriteLine(String.Format("bytes {0}, buffer[0] {1}",bytesRead,buffer[0].ToString()),"Rs232Server.HandleReadData()");
			// Copied to an array of exactly bytesRead bytes because the read buffer is reused for
			// the next read.
			byte[] data = new byte[bytesRead];
			Array.Copy(buffer, data, bytesRead);
			byte[] response = dataReceivedCallback(data);
			if (response != null && response.Length > 0)
			{
				Write(response);
			}
		}

		/// <summary>
		/// Server listens for incomming commands from the PumpIF PC
		/// </summary>
		private void ThreadProc()
		{
			try
			{
				LogTrace.WriteLine("Start ThreadProc()","Rs232Server.ThreadProc()");
				
				ThreadProcInner();
			}
			catch (ThreadInterruptedException tiExc)
			{
				LogTrace.WriteLine(tiExc.ToString(),"Rs232Server.ThreadProc()");
			}
			catch (System.Exception exc)
			{
				Privifen.Library.Tools.EventLogUtility.WriteEntry(exc);
			}
			catch
			{
				Privifen.Library.Tools.EventLogUtility.WriteEntry(System.Threading.Thread.CurrentThread.Name+" thread threw an exception",
					System.Diagnostics.EventLogEntryType.Error);
			}
			finally
			{
				LogTrace.WriteLine("Exit ThreadProc()","Rs232Server.ThreadProc()");
			}
		}

		/// <summary>
		/// Runs until the exit event is set or the port is disposed.
		/// </summary>
		private void ThreadProcInner()
		{
			byte[] bytes = new byte[ReadBufferSize];
			int completionCount = 0;

			// "EV_RXCHAR elects a read event only when a character has been placed in the
			// input buffer. It doesn't indicate whether there were more than one character
			// in an incoming packet.", http://doc.rssing.com/2cn/p6971/Chapter6.2.html
			if (NativeRs232.SetCommMask(portHandle, NativeRs232.EventMasks.ReceiveChar) == 0)
			{
				throw new Rs232PortException("SetCommMask() failed", NativeRs232.GetLastError());
			}

			NativeRs232.CommTimeouts timeouts = Timeouts;
			// A fixed 2-second limit with no per-byte multiplier makes ReadFile return within 2
			// seconds even with no data, so the loop regularly checks the exit event.
			timeouts.ReadTotalTimeoutConstant = 2000;   // Wait for a max of 2 seconds
			timeouts.ReadTotalTimeoutMultiplier = 0;    // Return as soon as possible
			Timeouts = timeouts;

			while (true)
			{
				// Yields the CPU between reads, since this thread runs above normal priority.
				Thread.Sleep(1);

				if (disposed || exitEvent.WaitOne(0, false))
				{
					break;
				}
				try
				{
					// The array's own length, since ReadBufferSize may have grown since it was made.
					bool result = NativeRs232.ReadFile(portHandle, bytes, bytes.Length, out completionCount, System.IntPtr.Zero);

					if (!result)
					{
						continue;
					}

					// A timeout with no data reads 0 bytes; that is not passed to the callback.
					if (completionCount < 1)
					{
						continue;
					}
					
					HandleReadData(bytes, completionCount);
				}
				catch (Rs232PortException rsExc)
				{
					LogTrace.WriteLine(rsExc.ToString(),"Rs232Server.ThreadProcInner - Rs232PortException");
				}
				catch
				{
					LogTrace.WriteLine("Last Error: "+NativeRs232.GetLastError(),"Rs232Server.ThreadProcInner - Rs232PortException");
				}
			}

			// Abort pending reads and flush the receive buffer
			NativeRs232.PurgeComm(portHandle, NativeRs232.PURGE_RXABORT | NativeRs232.PURGE_RXCLEAR);
		}
	}
}
