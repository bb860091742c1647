using System;

namespace Privifen.Library.Communications.Pipe {
	/// <summary>
	/// Provides a common code base for <see cref="PipeServer"/> and <see cref="PipeClient"/>.
	/// </summary>
	public abstract class PipeBase {
		/// <summary>
		/// The computer name to connect to.  Null refers to the local computer.
		/// </summary>
		private string host = null;

		/// <summary>
		/// The unique name of the pipe.
		/// </summary>
		private string pipeName = null;

		/// <summary>
		/// Specifies the size in bytes of the read and write buffers.
		/// </summary>
		private int bufferSize = 8192;

		/// <summary>
		/// Internal constructor.
		/// </summary>
		protected PipeBase(string pipeName) {
			// Set directly: the setter refuses while IsStarted, and a client is always started.
			this.pipeName = pipeName;
		}

		/// <summary>
		/// The pipe name which must be unique on the selected computer.
		/// </summary>
		public string PipeName {
			get { return pipeName; }
			set {
				// Renaming a live pipe would leave PipePath pointing somewhere other than the open
				// handle, so changes are refused once started.
				if (IsStarted)
					throw new InvalidOperationException("Cannot set pipe name after it has been started");
				pipeName = value;
			}
		}

		/// <summary>
		/// The name of the host computer to connect to.
		/// </summary>
		public string Host {
			get { return host; }
			set { host = value; }
		}

		/// <summary>
		/// Built on every read, so a Host change is picked up on the next connect.
		/// </summary>
		protected string PipePath {
			get {
				return GetPathFromName(host, PipeName);
			}
		}

		/// <summary>
		/// Utility for turning a host and pipe name into a full pipe path.
		/// </summary>
		public static string GetPathFromName(string host, string pipeName) {
			// A null or empty host becomes ".", the local machine. Example: (null, "svc") gives
			// \\.\pipe\svc, ("box", "svc") gives \\box\pipe\svc.
			if (host == null || host.Length < 1)
				host = ".";
			return @"\\" + host + @"\pipe\" + pipeName;
		}
		#region read-only

		/// <summary>
		/// True if the pipe is connected.
		/// </summary>
		public abstract bool IsStarted { get; }

		#endregion
		#region Properties

		/// <summary>
		/// Specifies the size of the read and write input and output buffers on each end of the pipe.
		/// </summary>
		public int BufferSize {
			get { return bufferSize; }
			set { bufferSize = value; }
		}

		#endregion
	}
}
