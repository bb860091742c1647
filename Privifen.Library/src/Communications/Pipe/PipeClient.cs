using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;

namespace Privifen.Library.Communications.Pipe {
	/// <summary>
	/// A blocking named pipe client that supports only request / response.  Create it, call
	/// DoRequest(), and dispose it.  PipeClient may be easier to use than the 
	/// raw NativePipe class.
	/// </summary>
	public class PipeClient : PipeBase {
		/// <summary>
		/// Default buffer size for reading and writing.
		/// </summary>
		public const int defaultBufferSize = 8192;

		/// <summary>
		/// Blank constructor which disables some functionality.  One should
		/// avoid using this constructor unless setting essential properties.
		/// </summary>
		public PipeClient() : base(null) {
		}

		/// <summary>
		/// A client connecting to a pipe.
		/// </summary>
		public PipeClient(string pipeName) : base(pipeName) {
		}

		/// <summary>
		/// Connects to the server, sends a request, and returns the response.
		/// </summary>
		public static byte[] DoRequest(string host, string pipeName, byte[] bytesToSend, int timeout) {
			return DoRequest(host, pipeName, bytesToSend, timeout, defaultBufferSize);
		}

		/// <summary>
		/// Connects to the server, sends a request, and returns the response.
		/// </summary>
		public static byte[] DoRequest(string host, string pipeName, byte[] bytesToSend, int timeout, int bufferSize) {
			IntPtr pipeHandle = IntPtr.Zero;

			/// Create an overlapped structure with an event handle that gets set when an operation
			/// takes place.  The Offset and OffsetHigh fields stay at (0, 0).
			System.Threading.NativeOverlapped ol = new System.Threading.NativeOverlapped();
			// The handle starts unsignaled and is reset after each completed wait, so the read
			// does not see the write's signal.
			System.Threading.ManualResetEvent completeEvent = new System.Threading.ManualResetEvent(false);
			ol.EventHandle = completeEvent.Handle;

			try {
				/// It appears non-blocking mode gets automatically triggered when Overlapped
				/// mode is enabled.
				pipeHandle = NativePipe.CreateFile(
					GetPathFromName(host, pipeName), NativePipe.Rights.Read | NativePipe.Rights.Write,
					/// Allow no sharing.
					0,
					/// No security attributes
					null,
					/// The server is supposed to create the pipe INBOUND
					/// so open it as an existing pipe
					NativePipe.CreationDisposition.OpenExisting,
					NativePipe.OpenModes.Overlapped,
					/// No extra attributes
					0);

				// CreateFile reports failure as InvalidHandleValue, not zero, so the finally block
				// below still tries to close this value.
				if (pipeHandle == NativePipe.InvalidHandleValue) {
					Trace.WriteLine("NativePipe.CreateFile() failed. Error: " + NativePipe.GetLastError());
					return null;
				}

				/// Send the request.
				uint bytesWritten = 0;
				GCHandle pinnedBytesToSend = GCHandle.Alloc(bytesToSend, GCHandleType.Pinned);
				GCHandle pinnedBytesWritten = GCHandle.Alloc(bytesWritten, GCHandleType.Pinned);

				bool success = false;
				try {
					// A false return normally means the overlapped write is pending; the event
					// then marks its completion.
					success = NativePipe.WriteFile(pipeHandle, bytesToSend, (uint)bytesToSend.Length, out bytesWritten, ref ol);
					if (!success) {
						// The wait is bounded by timeout; on expiry the operation is cancelled and
						// waited for, so the kernel lets go of the buffer and the overlapped
						// structure before null is returned.
						if (!completeEvent.WaitOne(timeout, false)) {
							NativePipe.CancelIo(pipeHandle);
							NativePipe.GetOverlappedResult(pipeHandle, ref ol, ref bytesWritten, true);
							return null;
						}
						// Waiting here is immediate in practice because the event already fired;
						// this fetches the real byte count.
						success = NativePipe.GetOverlappedResult(pipeHandle, ref ol, ref bytesWritten, true);
						if (!success) {
							return null;
						}
						completeEvent.Reset();
					}
				} finally {
					pinnedBytesToSend.Free();
					pinnedBytesWritten.Free();
				}

				/// Allocate a buffer and start to wait for the answer.
				byte[] readBuffer = new byte[bufferSize];
				uint bytesRead = 0;
				GCHandle pinnedReadBuffer = GCHandle.Alloc(readBuffer, GCHandleType.Pinned);
				GCHandle pinnedBytesRead = GCHandle.Alloc(bytesRead, GCHandleType.Pinned);

				try {
					// Only a single read is made, so the reply is expected to arrive as one
					// message.
					success = NativePipe.ReadFile(pipeHandle, readBuffer, (uint)readBuffer.Length, out bytesRead, ref ol);
					if (!success) {
						if (!completeEvent.WaitOne(timeout, false)) {
							NativePipe.CancelIo(pipeHandle);
							NativePipe.GetOverlappedResult(pipeHandle, ref ol, ref bytesRead, true);
							return null;
						}
						success = NativePipe.GetOverlappedResult(pipeHandle, ref ol, ref bytesRead, true);
						if (!success) {
							return null;
						}
						completeEvent.Reset();
					}
				} finally {
					pinnedReadBuffer.Free();
					pinnedBytesRead.Free();
				}

				/// All the data is in readBuffer, but it is larger than
				/// the actual answer.  Allocate a return buffer and copy
				/// the answer.
				byte[] retVal = new byte[bytesRead];
				Array.Copy(readBuffer, retVal, bytesRead);
				return retVal;
			} finally {
				/// Make sure to close all the resources.
				if (pipeHandle != IntPtr.Zero)
					NativePipe.CloseHandle(pipeHandle);
				if (completeEvent != null)
					completeEvent.Close();
			}
		}

		/// <summary>
		/// Since the client model is a one-shot call, the pipe always appears started as
		/// long as it has been constructed correctly.
		/// </summary>
		public override bool IsStarted { get { return true; } }
	}
}
