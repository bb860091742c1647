using System;
using System.IO;
using System.Text;
using Privifen.Library.Tools;

namespace Privifen.Library.Communications.Xrtd.Adapters
{
    /// <summary>
    /// Parses a stream of blank-line-terminated headers, each followed by ContentLength body bytes.
    /// State is kept across ProcessData calls, so one request may span several reads.
    /// </summary>
    public class XrtdStandard : ProtocolAdapterBase
    {
        private int lineLen;
        private long contentLen;
        private XrtdRequest request;
        private MemoryStream streamRequest;
        private XrtdMessageCollection requests = new XrtdMessageCollection();

        public XrtdStandard(XrtdSource source)
            : base(source)
        {
            streamRequest = new MemoryStream();
            ClearStreamedInfo();
        }

        public override XrtdRequest ProcessMessage(byte[] message)
        {
            MemoryStream mem = new MemoryStream(message);
            return ProcessMessage(mem);
        }

        public override XrtdRequest ProcessMessage(Stream message)
        {
            // Whole messages are read as Unicode, while streamed data is read as ASCII.
            XrtdReader reader = new XrtdReader(message, Encoding.Unicode);
            return reader.ReadRequest();
        }

        public override XrtdMessageCollection ProcessData(byte[] data, int bytes)
        {
            // The same collection is cleared on every call, so a returned collection is only valid
            // until the next call.
            requests.Clear();

            // In body mode only the bytes that the body still lacks go to it, and contentLen counts
            // down to 0; the rest of the chunk is read as the next request below.
            int bodyBytes = 0;
            if (contentLen > 0)
            {
                bodyBytes = (int)Math.Min(contentLen, bytes);
                if (request != null && request.Body != null)
                {
                    request.Body.Write(data, 0, bodyBytes);
                    contentLen -= bodyBytes;
                }

                if (contentLen <= 0)
                {
                    request.Body.Seek(0, SeekOrigin.Begin);
                    FinishRequest();
                }
            }

            if (contentLen <= 0)
            {
                // Line based protocol -- Either Unix or MS-DOS
                // If the correct line terminator is not found, the request will not be processed
                int lastPacket = bodyBytes, lastStop = bodyBytes;
                for (int i = bodyBytes; i < bytes; i++)
                {
                    // lineLen is reset to -1 after each terminator and counts the '\r' itself, so
                    // it is 0 only for an empty line, which ends the header. For "GET\r\n\r\n" the
                    // first '\r' gives 3 and the second gives 0. A '\n' without a preceding '\r'
                    // does not end a line, and one right after a terminator is the second half
                    // of a CR LF split between two chunks, so it is not counted.
                    if (lineLen < 0 && data[i] == '\n')
                        continue;
                    ++lineLen;
                    if (data[i] == '\r')
                    {
                        lastStop = i + 1;
                        if (i < bytes - 1 && data[i + 1] == '\n')
                        {
                            ++i;
                            ++lastStop;
                        }

                        streamRequest.Write(data, lastPacket, lastStop - lastPacket);
                        lastPacket = lastStop;

                        if (lineLen == 0)
                        {
                            streamRequest.WriteByte(0);
                            streamRequest.Seek(0, SeekOrigin.Begin);
                            XrtdReader reader = new XrtdReader(streamRequest, Encoding.ASCII);
                            request = reader.ReadRequest(false);
                            if (request != null)
                            {
                                contentLen = Convert.ToInt32(request.ContentLength);

                                if (contentLen <= 0)
                                {
                                    FinishRequest();
                                }
                                else
                                {
                                    request.Body = new MemoryStream();
                                    // Bytes after the blank line in this chunk go into the body, up
                                    // to its length; the scan goes on after them.
                                    int taken = (int)Math.Min(contentLen, bytes - lastStop);
                                    if (taken > 0)
                                    {
                                        contentLen -= taken;
                                        request.Body.Write(data, lastStop, taken);
                                        lastStop += taken;
                                        lastPacket = lastStop;
                                        i = lastStop - 1;
                                    }

                                    if (contentLen <= 0)
                                    {
                                        request.Body.Seek(0, SeekOrigin.Begin);
                                        FinishRequest();
                                    }
                                }
                            }

                            streamRequest.SetLength(0);
                            streamRequest.Seek(0, SeekOrigin.Begin);
                        }
                        lineLen = -1;
                    }
                }

                // A partial line is buffered until a later call brings its '\r'.
                if (bytes - lastStop > 0)
                {
                    streamRequest.Write(data, lastStop, bytes - lastStop);
                }
            }

            // Returns null when no request was completed by this chunk.
            if (requests.Count > 0)
                return requests;

            return null;
        }

        /// <summary>
        /// Returns to header mode with an empty line buffer.
        /// </summary>
        private void ClearStreamedInfo()
        {
            lineLen = -1;
            contentLen = 0;
            request = null;
            streamRequest.SetLength(0);
            streamRequest.Seek(0, SeekOrigin.Begin);
        }

        private void FinishRequest()
        {
            requests.Add(request);
            ClearStreamedInfo();
        }
    }
}
