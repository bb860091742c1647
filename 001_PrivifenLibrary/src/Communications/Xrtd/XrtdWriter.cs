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
			textWriter.Write(request.ToString()); // Write headers
			if (request.Body != null)
			{
				int length = (int)request.Body.Length;
				if (length > 0) // Write body
				{
					byte[] buffer = new byte[length];
					request.Body.Read(buffer, 0, length);
					textWriter.Write(encoding.GetChars(buffer, 0, length));
				}
			}
		}
		
		public void WriteResponse(XrtdResponse response)
		{
			textWriter.Write(response.ToString()); // Write headers
			if (response.Body != null)
			{
				int length = (int)response.Body.Length;
				if (length > 0) // Write body
				{
					byte[] buffer = new byte[length];
					response.Body.Read(buffer, 0, length);
					textWriter.Write(encoding.GetChars(buffer, 0, length));
				}
			}
		}
	}
}
