/*
 * Base for XRTD request sources, each identified by a transport URI whose scheme sets Scheme and,
 * through Create, picks the concrete source class. A process-wide counter gives every instance a
 * distinct ID. Subclasses call CreateAdapter to choose a protocol adapter from the URI's Protocol
 * query parameter, then pass parsed requests to DispatchRequest, which forwards them to the
 * Dispatcher delegate. Equality and hashing depend only on the transport string, ignoring case.
 */
using System;
using System.Net;
using System.Collections;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Threading;
using System.Xml;
using System.Globalization;

namespace Privifen.Library.Communications.Xrtd
{
    /// <summary>
    /// Base class for Xrtd sources.
    /// </summary>
    public abstract class XrtdSource
    {
        /// <summary>
        /// Seeded from the clock at type initialization and advanced atomically by NextSourceId, so
        /// concurrent constructors get distinct IDs.
        /// </summary>
        private static long currentId = DateTime.Now.Ticks;

        private const string protocolParamName = "Protocol";

        private string transport;
        [XmlIgnore] public RequestDispatcher Dispatcher;
        [XmlIgnore] public ReceiveBytesEvent ReceiveBytes;
        private XrtdScheme scheme;
        [XmlIgnore] public readonly long ID;

        public abstract bool Listen();

        public XrtdSource()
        {
            ID = NextSourceId();
        }

        public XrtdSource(string transport)
        {
            ID = NextSourceId();
            Transport = transport;
        }

        /// <summary>
        /// The setter stores the string even when it is not a valid URI; the parse error is printed
        /// and Scheme keeps its previous value.
        /// </summary>
        public string Transport
        {
            get { return transport; }
            set
            {
                transport = value;
                try
                {
                    Uri uri = new Uri(transport);
                    // Uri.Scheme is always lowercase, so these comparisons ignore the input's
                    // case; any other scheme becomes Terminal.
                    if (uri.Scheme == "telnet")
                        scheme = XrtdScheme.Telnet;
                    else if (uri.Scheme == "tcp")
                        scheme = XrtdScheme.Tcp;
                    else if (uri.Scheme == "udp")
                        scheme = XrtdScheme.Udp;
                    else if (uri.Scheme == "http")
                        scheme = XrtdScheme.Http;
                    else if (uri.Scheme == "wmsg")
                        scheme = XrtdScheme.Wmsg;
                    else if (uri.Scheme == "pipe")
                        scheme = XrtdScheme.Pipe;
                    else if (uri.Scheme == "rs232")
                        scheme = XrtdScheme.Rs232;
                    else
                        scheme = XrtdScheme.Terminal;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        public XrtdScheme Scheme
        {
            get { return scheme; }
        }

        public virtual void Load(XmlNode node)
        {
            // A node without a transport attribute leaves Transport as it was.
            XmlNode transportAttr = node.Attributes.GetNamedItem("transport");
            if (transportAttr != null)
                Transport = transportAttr.Value;
        }

        /// <summary>
        /// Returns null when no dispatcher is attached, which the RS232 source treats as nothing to
        /// send.
        /// </summary>
        public virtual XrtdResponse DispatchRequest(XrtdRequest request)
        {
            if (Dispatcher == null)
                return null;

            return Dispatcher(this, request);
        }

        public void NotifyReceiveBytes(byte[] data, int size)
        {
            if (ReceiveBytes != null)
                ReceiveBytes(data, size);
        }

        /// <summary>
        /// Telnet, tcp and http all share the TCP source; unknown schemes, including any the
        /// Transport setter maps to Terminal, return null, and an invalid URI throws.
        /// </summary>
        public static XrtdSource Create(string sourceUri)
        {
            Uri uri = new Uri(sourceUri);
            string scheme = uri.Scheme;
            switch (scheme)
            {
                case "telnet":
                case "tcp":
                case "http":
                    return new XrtdTcpSource(sourceUri);

                case "udp":
                    return new XrtdUdpSource(sourceUri);

                case "wmsg":
                    return new XrtdWmsgSource(sourceUri);

                case "pipe":
                    return new XrtdPipeSource(sourceUri);

                case "rs232":
                    return new XrtdRs232Source(sourceUri);

                default:
                    return null;
            }
        }

        public static int Compare(XrtdSource srcA, XrtdSource srcB)
        {
            return String.Compare(srcA.Transport, srcB.Transport, true);
        }

        public static bool IsIpAddress(string host)
        {
            // Host strings matching this pattern are parsed directly; anything else goes to DNS in
            // ResolveAddress.
            string ipRegex = @"^(?:(?:25[0-5]|2[0-4]\d|[01]\d\d|\d?\d)(?(\.?\d)\.)){4}$";

            if (Regex.IsMatch(host, ipRegex))
                return true;

            return false;
        }

        public static IPAddress ResolveAddress(string host)
        {
            if (IsIpAddress(host))
                return IPAddress.Parse(host);
            else
            {
                // Only the first IPv4 address DNS lists is returned; a name with only IPv6
                // addresses yields null.
                IPHostEntry hostEntry = Dns.Resolve(host);
                foreach (IPAddress ipAddr in hostEntry.AddressList)
                if (ipAddr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    return ipAddr;
            }

            return null;
        }

        public static NameValueCollection GetUriQueryParameters(string uriString)
        {
            Uri uri = new Uri(uriString);
            return GetUriQueryParameters(uri);
        }

        /// <summary>
        /// Keys match case-insensitively, so Baud and baud are one parameter. Splitting on '?' as
        /// well as '&amp;' drops the leading '?' of Query: ?baud=9600&amp;parity=e gives an empty
        /// part, baud=9600 and parity=e, and only parts with exactly one '=' are kept. A repeated
        /// key overwrites the earlier value.
        /// </summary>
        public static NameValueCollection GetUriQueryParameters(Uri uri)
        {
            NameValueCollection values = new NameValueCollection(
                new CaseInsensitiveHashCodeProvider(),
                new CaseInsensitiveComparer());

            string[] queryStrings = uri.Query.Split(new char[] { '?', '&' });
            foreach (string query in queryStrings)
            {
                string[] pair = query.Split(new char[] { '=' });
                if (pair.Length == 2)
                    values[pair[0]] = pair[1];
            }

            return values;
        }

        /// <summary>
        /// Matching is by case-insensitive prefix, so Protocol=XRTD2 gives the standard adapter and
        /// Protocol=rtd-old the legacy one. Any other value is taken as a type name and built with
        /// this source as its only argument; a missing parameter, unknown type, non-adapter type or
        /// any exception falls back to XrtdStandard, so the result is never null.
        /// </summary>
        public Adapters.IProtocolAdapter CreateAdapter()
        {
            try
            {
                NameValueCollection qsParams = GetUriQueryParameters(Transport);
                string protocol = qsParams[protocolParamName];
                if (protocol == null || protocol.Length < 1)
                    return new Adapters.XrtdStandard(this);

                CompareInfo cmp = CultureInfo.CurrentCulture.CompareInfo;
                if (cmp.IsPrefix(protocol, "xrtd", CompareOptions.IgnoreCase))
                    return new Adapters.XrtdStandard(this);

                if (cmp.IsPrefix(protocol, "rtd", CompareOptions.IgnoreCase))
                    return new Adapters.LegacyRtd(this);

                if (cmp.IsPrefix(protocol, "dataview", CompareOptions.IgnoreCase))
                    return new Adapters.DataView(this);

                Type type = Type.GetType(protocol);
                if (type == null)
                    return new Adapters.XrtdStandard(this);

                Adapters.IProtocolAdapter adapter = Activator.CreateInstance(type, new object[] { this }) as Adapters.IProtocolAdapter;
                return adapter ?? new Adapters.XrtdStandard(this);
            }
            catch
            {
                return new Adapters.XrtdStandard(this);
            }
        }

        /// <summary>
        /// Object.Equals handles null operands before calling Equals, so comparing with null does
        /// not throw.
        /// </summary>
        public static bool operator == (XrtdSource xrtdSourceA, XrtdSource xrtdSourceB)
        {
            return Object.Equals(xrtdSourceA, xrtdSourceB);
        }

        public static bool operator != (XrtdSource xrtdSourceA, XrtdSource xrtdSourceB)
        {
            return !Object.Equals(xrtdSourceA, xrtdSourceB);
        }

        /// <summary>
        /// Two sources are equal when their transports match ignoring case, whatever their subclass
        /// or ID; GetHashCode lowercases the same string so equal sources hash alike.
        /// </summary>
        public override bool Equals(object compare)
        {
            if (String.Compare(this.ToString(), compare.ToString(), true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return this.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture).GetHashCode();
        }

        public override string ToString()
        {
            return this.Transport;
        }

        private static long NextSourceId()
        {
            return Interlocked.Increment(ref currentId);
        }
    }
}
