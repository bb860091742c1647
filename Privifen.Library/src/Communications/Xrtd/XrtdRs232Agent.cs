/*
 * Sends an XRTD request out over a serial port and returns a locally made response instead of
 * reading one. The port is configured from the request's Host, which must therefore be a full
 * rs232 transport URI, and is opened and closed within each call.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Privifen.Library.Communications.Rs232;
using Privifen.Library.Tools;

namespace Privifen.Library.Communications.Xrtd
{
    /// <summary>
    /// RS232 agent.
    /// </summary>
    public class XrtdRs232Agent : IXrtdAgent
	{
		public const int defaultTimeout = 60000; // milliseconds

        private int timeout = defaultTimeout;

        public XrtdRs232Agent()
        {
        }

		public int Timeout
		{
			get { return timeout; }
			set { timeout = value; }
		}

		public XrtdResponse DoRequest(XrtdRequest request)
		{
			return DoRequest(request, Timeout);
		}

		public static XrtdResponse DoRequest(XrtdRequest request, int timeout)
		{
            using (Rs232Port port = new Rs232Port())
            {
                try
                {
                    // Host is parsed as a URI here, so a bare host name throws and ends in the
                    // catch below.
                    XrtdRs232Source.SetPortProperties(port, request.Host);

                    port.Open();
                    System.Diagnostics.Trace.WriteLine(MethodBase.GetCurrentMethod().Name + " port opened");

                    MemoryStream memStream = new MemoryStream();
                    request.WriteTo(memStream, Encoding.ASCII);
                    port.Write(StreamTools.GetBytes(memStream));

                    // Create fake response to avoid error messages in the log
                    // Nothing is read back from the port, so a successful write always yields an
                    // OK status.
                    XrtdResponse response = new XrtdResponse();
                    response.SetStatus(XrtdStatus.CodeOk);

                    return response;
                }
                catch (Exception ex)
                {
                    // Any failure, from URI parsing to the write, prints the message and the
                    // method returns null; the using block still closes the port.
                    Console.WriteLine(ex.Message);
                }
            }
            return null;
		}
    }
}
