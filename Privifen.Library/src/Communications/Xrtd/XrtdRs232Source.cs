/*
 * Receives XRTD requests over a serial port. Listen builds a protocol adapter and an Rs232Server
 * whose data callback is ProcessReceivedData. Each received chunk goes to the adapter, which keeps
 * partial requests between chunks, and each complete request is passed to the base class
 * dispatcher, with the responses joined into the bytes the callback returns. SetPortProperties
 * turns an rs232 URI's authority and query into port settings and is also used by the sending
 * agent.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections.Specialized;
using Privifen.Library.Communications.Rs232;

namespace Privifen.Library.Communications.Xrtd
{
    /// <summary>
    /// Source for RS232.
    /// </summary>
    public class XrtdRs232Source : XrtdSource, IDisposable
    {
        private Adapters.IProtocolAdapter adapter;
        private Rs232Server server;
        protected bool disposed;

        public XrtdRs232Source()
        {
        }

        ~XrtdRs232Source()
        {
            // Finalizer calls Dispose(false).
            Dispose(false);
        }

        #region IDisposable Members
        
        public void Dispose()
        {
            // Run the dispose for this instance (dispose all objects/data but this class will not be deconstructed).
            Dispose(true);

            // Prevent the garbage collector from dectructing this instance when it runs next.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose releases the adapter and server; the finalizer path touches
        /// neither, and errors while releasing are swallowed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    try
                    {
                        if (this.adapter is IDisposable)
                            (this.adapter as IDisposable).Dispose();

                        if (this.server != null)
                        {
                            this.server.Dispose();
                        }
                    }
                    catch
                    {
                        // Consume exception.
                    }
                }
            }
            this.disposed = true;
        }

        #endregion

        /// <summary>
        /// The base constructor has already stored the transport and its scheme before this check
        /// runs; only the scheme is checked, ignoring case.
        /// </summary>
        public XrtdRs232Source(string transport)
            : base(transport)
        {
            Uri uri = new Uri(transport);
            if (String.Compare(uri.Scheme, "rs232", true) != 0)
                throw new System.ArgumentOutOfRangeException("Must be an rs232 transport");
        }

        #region Server

        /// <summary>
        /// The adapter must exist before the server starts delivering data to ProcessReceivedData.
        /// Any exception, such as a malformed transport or a port that cannot start, yields false.
        /// </summary>
        public override bool Listen()
        {
            try
            {
                adapter = CreateAdapter();
                server = new Rs232Server(new DataReceivedHandler(ProcessReceivedData));
                SetServerProperties();
                server.Start();
            }
            catch
            {
                return false;
            }

            return true;
        }

        private void SetServerProperties()
        {
            SetPortProperties(server, this.Transport);
        }

        public static void SetPortProperties(Rs232Port port, string transport)
        {
            Uri uri = new Uri(transport);
            port.Port = uri.Authority;

            NameValueCollection qsParams = GetUriQueryParameters(uri);

            string baud = qsParams["baud"];
            if (baud != null)
                port.Baud = Convert.ToInt32(baud);

            string databits = qsParams["databits"];
            if (databits != null)
                port.DataBits = Convert.ToInt32(databits);

            string stopbits = qsParams["stopbits"];
            if (stopbits != null)
            {
                // Values other than 1, 2 and 1.5 leave StopBits unchanged; a non-numeric value
                // throws.
                decimal stopVal = Convert.ToDecimal(stopbits);
                if (stopVal == 1m)
                    port.StopBits = DataStopBit.One;
                else if (stopVal == 2m)
                    port.StopBits = DataStopBit.Two;
                else if (stopVal == 1.5m)
                    port.StopBits = DataStopBit.OneFive;
            }

            string parity = qsParams["parity"];
            if (parity != null)
            {
                // Full names and single letters are both accepted in any case; any other value
                // leaves Parity unchanged.
                parity = parity.ToLower();
                if (parity == "none" || parity == "n")
                    port.Parity = DataParity.None;
                else if (parity == "even" || parity == "e")
                    port.Parity = DataParity.Even;
                else if (parity == "odd" || parity == "o")
                    port.Parity = DataParity.Odd;
                else if (parity == "mark" || parity == "m")
                    port.Parity = DataParity.Mark;
            }
        }

        #endregion

        #region Data

		private byte[] ProcessReceivedData(byte[] data)
		{
            // A null result means no request is complete yet, so nothing is returned for this
            // chunk.
            XrtdMessageCollection requests = adapter.ProcessData(data, data.Length);
            if (requests == null)
                return null;
            
            XrtdResponse response;
            MemoryStream mem = new MemoryStream();
            foreach (XrtdMessage message in requests)
            {
                XrtdRequest request = (XrtdRequest)message;
                request.Host = "localhost";
                response = DispatchRequest(request);
                if (response != null)
                {
                    // Responses are appended in request order, so several requests in one chunk
                    // give one joined reply; each is disposed once written, and requests with no
                    // response add nothing.
                    response.WriteTo(mem);
                    response.Dispose();
                    response = null;
                }
            }
            
			return Tools.StreamTools.GetBytes(mem);
		}

        #endregion
    }
}
