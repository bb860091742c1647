/*
 * Turns incoming WM_COPYDATA messages into request dispatches. Listen creates a hidden native
 * window titled with the source's Transport name. Each message's bytes are copied out, turned into
 * an XrtdRequest by an adapter the source creates, and passed to DispatchRequest. The response
 * status code is returned to the sender as the message result. Static interop helpers let senders
 * find windows by title and send WM_COPYDATA.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Permissions;
using Privifen.Library.Communications.Xrtd.Adapters;
using Privifen.Library.Tools;

namespace Privifen.Library.Communications.Xrtd
{
	//This window is the equivalent to a "listener" on a TCP port..it is waiting for a message on a particular queue.
	//The window you create becomes the recepient of the things you send, NOT the window you send from.
	//To send, you need the window HANDLE of the recepient.
	internal class XrtdMessageWindow : NativeWindow
	{
		/// <summary>
		/// parentSource supplies both the adapter and the dispatch target; adapter is set only by
		/// Create.
		/// </summary>
		XrtdWmsgSource parentSource;
		IProtocolAdapter adapter;
        bool disposed;
        
		public XrtdMessageWindow (XrtdWmsgSource parentSource)
			: base()
		{
			this.parentSource = parentSource;
		}

		/// <summary>
		/// Listen uses this constructor with create true, so the window exists as soon as it
		/// returns.
		/// </summary>
		public XrtdMessageWindow (XrtdWmsgSource parentSource, bool create)
			: this(parentSource)
		{
			if (create)
			{
				Create();
			}
		}

        /// <summary>
        /// Finalization still destroys the window handle but leaves the adapter alone, since it may
        /// already have been finalized.
        /// </summary>
        ~XrtdMessageWindow()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The disposed flag makes repeated calls do nothing. The adapter is disposed only on an
        /// explicit Dispose, and only if it implements IDisposable; errors from it are swallowed so
        /// the handle is always destroyed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)	// not already shuttin down
            {
                if (disposing)
                {
                    // Free all managed objects
                    try
                    {
                        if (adapter is IDisposable)
                            ((IDisposable)adapter).Dispose();
                    }
                    catch { }
                }

                // Free all unmanaged objects
                DestroyHandle();
            }

            disposed = true;
        }

		public void Create()
		{
			// The adapter is assigned before CreateHandle, so WndProc never runs with it unset.
			this.adapter = parentSource.CreateAdapter();

			//It has no user interface, hence all the "hardcoding" in here for window properties.
			CreateParams cp = new CreateParams();
			cp.X = 5;
			cp.Y = 5;
			cp.Height = 5;
			cp.Width = 5;
			// Senders find this window by its title, for example XrtdWmsgAgent matching
			// request.Host through FindWindowEx.
			cp.Caption = parentSource.Transport;	//window title is the logical channel name
			cp.Style = XrtdWmsgSource.WS_OVERLAPPED;
	
			// Messages reach WndProc only while the thread that runs this is pumping messages.
			CreateHandle(cp);					//This hooks this code into the message pump.
		}

		//When other processes send windows messages, this is THE target of those messages.
		[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
		[EnvironmentPermissionAttribute(SecurityAction.Assert, Unrestricted = true)]
		protected override void WndProc(ref System.Windows.Forms.Message message)
		{
			// The data behind lParam is valid only during this call, so it is copied into a
			// managed buffer before any processing.
			if (message.Msg == XrtdWmsgSource.WM_COPYDATA) 
			{
				// Do processing on protocol side
				XrtdWmsgSource.COPYDATASTRUCT cds = (XrtdWmsgSource.COPYDATASTRUCT)message.GetLParam(typeof(XrtdWmsgSource.COPYDATASTRUCT));

				byte[] buffer = new byte[cds.cbData];
				Marshal.Copy(cds.lpData, buffer, 0, cds.cbData);
                XrtdRequest request = adapter.ProcessMessage(buffer);
                // The request is dispatched before it is disposed, and a null request from the
                // adapter is still passed to DispatchRequest.
                XrtdResponse response = parentSource.DispatchRequest(request);
                if (request != null) request.Dispose();
                request = null;

                if (response != null)
                {
                    // The status code becomes the sender's SendMessage return value. A null
                    // response gives 0, which XrtdWmsgAgent treats as OK.
                    message.Result = new System.IntPtr(response.StatusCode);
                }
                else
                {
                    message.Result = IntPtr.Zero;
                }

                return;
			}

			// All other messages, including creation and destruction, go to the default handling.
			base.WndProc(ref message);
		}

	}

	/// <summary>
	/// Manages a "physical" communications resource in WMSG format.
	/// A message-based (WMSG) service listens to its queue in its WndProc.
	/// </summary>
	public class XrtdWmsgSource:XrtdSource, IDisposable
	{
		public const int WM_COPYDATA = 0x4A;
		public const int WS_OVERLAPPED = 0x0;

		/// <summary>
		/// The window created by Listen; Dispose releases it and sets this back to null.
		/// </summary>
		XrtdMessageWindow client;

		[StructLayout(LayoutKind.Sequential)]
		public class COPYDATASTRUCT
		{
			// ULONG_PTR: pointer-sized, so the fields after it sit where a 64-bit process expects them.
			public IntPtr dwData;
			/// <summary>
			/// Byte count of the block that lpData points to.
			/// </summary>
			public int cbData;
			public IntPtr lpData;
		}

	    /// <summary>
	    /// SendMessage imported under another name. Because COPYDATASTRUCT is a class, it is
	    /// marshalled as a pointer to a native copy, which is the form WM_COPYDATA expects in
	    /// lParam.
	    /// </summary>
	    [System.Runtime.InteropServices.DllImport("user32.dll", 
			EntryPoint="SendMessage")]
		private static extern 
			IntPtr SendCopyDataMessage(IntPtr hWnd, 
							   uint Msg, 
							   IntPtr wParam, 
							   COPYDATASTRUCT lParam);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "FindWindowEx", SetLastError = true)]
        public static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);

		public XrtdWmsgSource()
		{
		}

        public XrtdWmsgSource(string transport)
            : base(transport)
		{

		}

		/// <summary>
		/// Always returns true. The window belongs to the calling thread, so that thread must run a
		/// message loop for requests to arrive.
		/// </summary>
		public override bool Listen()
		{
			client = new XrtdMessageWindow(this, true);

			return true;
		}

		/// <summary>
		/// Safe to call more than once, since client is cleared after disposal.
		/// </summary>
		public void Dispose()
		{
			if (client != null)
			{
				client.Dispose();
				client = null;
			}
		}

		/// <summary>
		/// Public wrapper that fixes the message to WM_COPYDATA.
		/// </summary>
		public static IntPtr SendCopyDataMessage(IntPtr hWnd, IntPtr wParam, COPYDATASTRUCT lParam)
		{
			return (SendCopyDataMessage(hWnd,WM_COPYDATA,wParam,lParam));
		}
	}
}
