/*
 * Writes requests and responses to a text writer: the rendered initial line and headers, then the
 * body bytes decoded into characters with the writer's encoding, flushing after each message.
 */
using System.IO;
using System.Text;

namespace Privifen.Library.Communications.Xrtd
{
	/// <summary>
	/// Easy to write XRTD messages to streams.
	/// </summary>
	public class XrtdWriter
	{
		private TextWriter		textWriter;
		/// <summary>
		/// Left as ASCII for StringBuilder and StringWriter targets, where it decodes the body
		/// bytes.
		/// </summary>
		private Encoding		encoding = Encoding.ASCII;

		public XrtdWriter(Stream stream, Encoding encoding)
		{
			textWriter		= new StreamWriter(stream, encoding);
			this.encoding	= encoding;
		}

		public XrtdWriter(StringBuilder sb)
		{
			textWriter = new StringWriter(sb);
		}

		public XrtdWriter(StreamWriter writer)
		{
			textWriter   = writer;
			encoding	= writer.Encoding;
		}

		public XrtdWriter(StringWriter writer)
		{
			textWriter = writer;
		}

		/// <summary>
		/// Output an XRTD request to a stream.
		/// </summary>
		/// <param name="request">Request to output.</param>
		public void WriteRequest(XrtdRequest request)
		{
			WriteMessage(request);
		}

		/// <summary>
		/// Output an XRTD response to a stream.
		/// </summary>
		/// <param name="response">Response to output.</param>
		public void WriteResponse(XrtdResponse response)
		{
			WriteMessage(response);
		}

		private void WriteMessage(XrtdMessage message)
		{
			// ToString also fills a missing Content-Length from the body's length.
			textWriter.Write(message.ToString()); // Write headers
			if (message.Body != null)
			{
				int length = (int)message.Body.Length;
				if (length > 0) // Write body
				{
					byte[] buffer = new byte[length];
					// Rewinds the body so it is written whole even if it was read before; it is
					// read with one Read call, and only the bytes that call returns are written.
					message.Body.Position = 0;
					length = message.Body.Read(buffer, 0, length);
					textWriter.Write(encoding.GetChars(buffer, 0, length));
				}
			}
			textWriter.Flush();
		}
	}
}
