/*
 * Delivers an XrtdRequest to every top-level window whose title equals request.Host, as a
 * WM_COPYDATA message carrying the request serialized as UTF-16. Each receiver's WndProc returns a
 * status code. The first nonzero code becomes the response status; if none is nonzero the status
 * is CodeOk, and any exception yields CodeServiceUnavailable.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using Privifen.Library.Tools;

namespace Privifen.Library.Communications.Xrtd
{
    /// <summary>
    /// Handles WMSG style calls to XRTD. Defaults to the Access DDS style.
    /// </summary>
    public class XrtdWmsgAgent : IXrtdAgent
    {
        public XrtdWmsgAgent()
        {
        }

        /// <summary>
        /// The request buffer is copied into unmanaged memory once and reused for every matching
        /// window, then freed in the finally block whatever the outcome.
        /// </summary>
        public XrtdResponse DoRequest(XrtdRequest request)
        {
            XrtdWmsgSource.COPYDATASTRUCT dataStruct = new XrtdWmsgSource.COPYDATASTRUCT();
            XrtdResponse response = new XrtdResponse();

            try
            {
                MemoryStream stream = new MemoryStream();
                // The receiving window's adapter must decode UTF-16, since that is the encoding
                // written here.
                request.WriteTo(stream, Encoding.Unicode);
                byte[] data = StreamTools.GetBytes(stream);

                dataStruct.dwData = new IntPtr(1);
                // The bytes go into CoTaskMem so that WM_COPYDATA can hand a plain pointer to the
                // other process. The memory is freed in finally, and that check stays false if an
                // exception comes before this allocation.
                dataStruct.lpData = Marshal.AllocCoTaskMem(data.Length);
                Marshal.Copy(data, 0, dataStruct.lpData, data.Length);
                dataStruct.cbData = data.Length;

                IntPtr resultHandle = IntPtr.Zero;
                IntPtr lastErrorHandle = IntPtr.Zero;

                // Passing the previous result as childAfter walks all top-level windows with this
                // title, of any class. The loop stops when FindWindowEx returns zero.
                while( (resultHandle = XrtdWmsgSource.FindWindowEx(IntPtr.Zero, resultHandle, null, request.Host)) != IntPtr.Zero)
                {
                    // SendMessage blocks until the target WndProc returns, and its result is that
                    // window's status code.
                    IntPtr callHandle = XrtdWmsgSource.SendCopyDataMessage(resultHandle, IntPtr.Zero, dataStruct);

                    // Accept first non-zero error code
                    if (callHandle != IntPtr.Zero && lastErrorHandle == IntPtr.Zero)
                        lastErrorHandle = callHandle;
                }

                // If no window matches, or every window returns 0, the status is CodeOk. For
                // example, results 0, 404, 500 give 404.
                if (lastErrorHandle == IntPtr.Zero)
                {
                    response.SetStatus(XrtdStatus.CodeOk);
                }
                else
                {
                    response.SetStatus(lastErrorHandle.ToInt32());
                }

                return response;
            }
            catch
            {
                // Any failure, including serialization or interop errors, is reported as
                // CodeServiceUnavailable through the property setter.
                response.StatusCode = XrtdStatus.CodeServiceUnavailable;
                return response;
            }
            finally
            {
                if(dataStruct.lpData != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(dataStruct.lpData);
                }
            }
        }
    }
}
