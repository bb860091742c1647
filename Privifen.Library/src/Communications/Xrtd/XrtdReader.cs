/*
 * Parses text-form requests and responses: an initial line, header lines up to a blank line and an
 * optional body whose size comes from Content-Length. Over a StreamReader the body is read as raw
 * bytes from the underlying stream after moving it back to just past the headers; over any other
 * reader it is read as characters and re-encoded. Each Read call returns null once the input has
 * no further message.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;

namespace Privifen.Library.Communications.Xrtd
{
	public class XrtdReader
	{
		private TextReader		textReader;
		/// <summary>
		/// Left as ASCII for string-based readers, where it turns body characters back into bytes.
		/// </summary>
		private Encoding		encoding = Encoding.ASCII;

		public XrtdReader(Stream stream, Encoding encoding)
		{
			textReader		= new StreamReader(stream, encoding);
			this.encoding	= encoding;
		}

		public XrtdReader(StreamReader reader)
		{
			textReader   = reader;
			this.encoding = reader.CurrentEncoding;
		}

		public XrtdReader(String text)
		{
			textReader = new StringReader(text);
		}

		public XrtdReader(StringReader reader)
		{
			textReader = reader;
		}

		private XrtdMessage ReadMessage(XrtdMessage message, bool readBody)
		{
			string line;
			// Blank lines before the initial line are skipped, so line breaks left between
			// messages are tolerated.
			do
			{
				if((line = textReader.ReadLine()) == null) return null;
			}while(line.Length == 0);
			string method = String.Empty;
			string url = String.Empty;

			XrtdRequest request = message as XrtdRequest;

			line = line.Trim();
			// Example: "GET /a%20b?x=1 HTTP/1.1" gives method "GET", url "/a b?x=1", whose query
			// the Url setter moves into headers, and parts[2] "HTTP/1.1" selects the Http scheme.
			string[] parts = line.Split(' ');
			if(parts.Length > 0) method = parts[0].ToUpper();
			if(parts.Length > 1) url	= XrtdRequest.DecodeUrl(parts[1]);
			if(request != null)
			{
				request.Method	= method;
				// Set after Method so a method query parameter handled by the Url setter overrides
				// the one on the line.
				request.Url		= url;
			}
			XrtdResponse response = message as XrtdResponse;
			if(response != null && parts.Length > 1)
			{
				// The status line: "RESPONSE 200 OK" or "HTTP/1.1 200 OK".
				if(method.StartsWith("HTTP"))
				{
					// Scheme is set before Version because the Scheme setter resets the Version
					// header.
					message.Scheme	= XrtdScheme.Http;
					message.Version = method;
				}
				// Example "HTTP/1.1 404 Not Found": code 404, description "Not Found" from the
				// remaining words; the StatusCode setter fills a default description first, which
				// the explicit one then replaces.
				response.StatusCode = Convert.ToInt32(parts[1]);
				if(parts.Length > 2) response.StatusDescription = String.Join(" ", parts, 2, parts.Length - 2);
			}
			if(parts.Length > 2)
			{
				string scheme = parts[2].ToUpper();
				if(scheme.StartsWith("HTTP"))
				{
					message.Scheme	= XrtdScheme.Http;
					message.Version = scheme;
				}
			}

			line = textReader.ReadLine();
			while(line != null && line.Length > 0)
			{
				line = line.Trim();
				int colon = line.IndexOf(':');
				if(colon >= 0)
				{
					// Splits at the first colon only, so "Host: tcp:712/x" keeps the value
					// "tcp:712/x"; lines without a colon are dropped, and repeated names
					// accumulate through Add.
					string name = line.Substring(0, colon).Trim();
					colon++;
					string val = line.Substring(colon, line.Length-(colon)).Trim();
					message.Headers.Add(name,val);
				}
				line = textReader.ReadLine();
			}
			if(!readBody) return message;
			// A missing Content-Length converts to 0, so no body is read.
			int length = Convert.ToInt32(message.ContentLength);

			if (length > 0)
			{
				// Try not to use ReadBlock() because it's incredibly slow.
				StreamReader sr = textReader as StreamReader;
				if (sr != null)
				{
					// Get the reader's buffer fields by reflection (Mono names them with a leading _).
					// Its buffer holds the last byteLen bytes read from the stream, and the body starts
					// after the bytes of the characters already read from that buffer.
					object Field(string name) => (sr.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)
						?? sr.GetType().GetField("_" + name, BindingFlags.Instance | BindingFlags.NonPublic)).GetValue(sr);
					int charPos = (int)Field("charPos");
					// The stream sits byteLen bytes past the start of the reader's buffer;
					// subtracting byteLen and adding the bytes of the charPos characters already
					// consumed lands on the first body byte. Example: byteLen 1024 and 200 ASCII
					// characters consumed move the position back 824. The base stream must be
					// seekable.
					sr.BaseStream.Position += encoding.GetByteCount((char[])Field("charBuffer"), 0, charPos) - (int)Field("byteLen");

					byte[] buffer = new byte[Math.Min(length, 4096)];
					MemoryStream body = new MemoryStream();
					int remaining = length;
					int read;
					// Stops when length bytes are read or the stream ends, so a short stream
					// yields a shorter body.
					while (remaining > 0 && (read = sr.BaseStream.Read(buffer, 0, Math.Min(remaining, buffer.Length))) > 0)
					{
						body.Write(buffer, 0, read);
						remaining -= read;
					}
					body.Position = 0;
					// The next message is read from the stream's position after the body.
					sr.DiscardBufferedData();

					message.Body = body;
				}
				else
				{
					char[] buffer = new char[Math.Min(length, 4096)];
					StringBuilder text = new StringBuilder();
					int remaining = length;
					int read;
					// Here length counts characters, and the body bytes are those characters
					// re-encoded with encoding.
					while (remaining > 0 && (read = textReader.ReadBlock(buffer, 0, Math.Min(remaining, buffer.Length))) > 0)
					{
						text.Append(buffer, 0, read);
						remaining -= read;
					}
					message.Body = new MemoryStream(encoding.GetBytes(text.ToString()));
				}
			}
			return message;
		}

		public XrtdRequest ReadRequest()
		{
			return ReadRequest(true);
		}

		public XrtdRequest ReadRequest(bool readBody)
		{
			XrtdRequest request = new XrtdRequest();
			// Null at the end of the stream.
			return (XrtdRequest)ReadMessage(request, readBody);
		}

		public XrtdResponse ReadResponse()
		{
			return ReadResponse(true);
		}

		public XrtdResponse ReadResponse(bool readBody)
		{
			XrtdResponse response = new XrtdResponse();
			// Null at the end of the stream.
			return (XrtdResponse)ReadMessage(response, readBody);
		}
	}
}
