/*
 * Tests XRTD messages without a network: round trips through strings and streams, saving to files,
 * signing, status texts, hex unescaping, the DataView and standard adapters fed raw bytes,
 * EscapeTool and WebMethodInfoBase's XML. NewRequest builds a fresh SET request for each use, so
 * no test sees a body stream that another has already read.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Privifen.Library.Communications.Web;
using Privifen.Library.Communications.Xrtd;
using Privifen.Library.Communications.Xrtd.Adapters;
using Xunit;

namespace Privifen.Tests.Communications
{
	public class XrtdMessageTests
	{
		private static XrtdRequest NewRequest()
		{
			XrtdRequest request = new XrtdRequest();
			request.Method = "SET";
			request.Url = "/board/score";
			request.Headers["Name"] = "home";
			// The body is nine ASCII bytes, which gives the Content-Length: 9 that SaveAs writes
			// below.
			request.Body = new MemoryStream(Encoding.ASCII.GetBytes("42 points"));
			return request;
		}

		[Fact]
		public void WriterAndReaderRoundTripRequestsAndResponses()
		{
			StringBuilder text = new StringBuilder();
			new XrtdWriter(text).WriteRequest(NewRequest());
			XrtdRequest request = new XrtdReader(text.ToString()).ReadRequest();
			Assert.Equal("SET", request.Method);
			Assert.Equal("/board/score", request.Url);
			Assert.Equal("home", request.Headers["Name"]);
			Assert.Equal("42 points", Encoding.ASCII.GetString(((MemoryStream)request.Body).ToArray()));

			XrtdResponse response = new XrtdResponse();
			response.StatusCode = XrtdStatus.CodeNotFound;
			response.Body = new MemoryStream(Encoding.ASCII.GetBytes("nothing"));
			text.Clear();
			new XrtdWriter(text).WriteResponse(response);
			// A response's first line is RESPONSE, the code, then the text the status table holds
			// for 404.
			Assert.StartsWith("RESPONSE 404 Not Found\r\n", text.ToString());
			XrtdResponse read = new XrtdReader(text.ToString()).ReadResponse();
			Assert.Equal(404, read.StatusCode);
			Assert.Equal("Not Found", read.StatusDescription);
			Assert.Equal("nothing", Encoding.ASCII.GetString(((MemoryStream)read.Body).ToArray()));

			// A whole message in a stream is read through StreamReader's own buffer position.
			MemoryStream stream = new MemoryStream();
			NewRequest().WriteTo(stream);
			read = null;
			request = new XrtdReader(new MemoryStream(stream.ToArray()), Encoding.ASCII).ReadRequest();
			Assert.Equal("42 points", Encoding.ASCII.GetString(((MemoryStream)request.Body).ToArray()));

			// Written a second time, now to a stream, a message keeps its body.
			request = NewRequest();
			// The StringBuilder here is thrown away; only the stream written after it is read back
			// and checked.
			new XrtdWriter(new StringBuilder()).WriteRequest(request);
			stream = new MemoryStream();
			new XrtdWriter(stream, Encoding.ASCII).WriteRequest(request);
			request = new XrtdReader(new MemoryStream(stream.ToArray()), Encoding.ASCII).ReadRequest();
			Assert.Equal("42 points", Encoding.ASCII.GetString(((MemoryStream)request.Body).ToArray()));

			// Headers longer than the reader's buffer, with a two-byte character, then a second
			// message, then the end of the stream.
			XrtdReader reader = new XrtdReader(new MemoryStream(Encoding.UTF8.GetBytes(
				"SET /a\r\nName: h\u00e9me\r\nNote: " + new string('x', 2000) + "\r\nContent-Length: 5\r\n\r\nfirstSET /b\r\nContent-Length: 6\r\n\r\nsecond")), Encoding.UTF8);
			// Content-Length: 5 takes exactly first, so the next ReadRequest starts at SET /b, and
			// once second is read and no bytes remain, ReadRequest gives null.
			Assert.Equal("first", Encoding.UTF8.GetString(((MemoryStream)reader.ReadRequest().Body).ToArray()));
			request = reader.ReadRequest();
			Assert.Equal("/b", request.Url);
			Assert.Equal("second", Encoding.UTF8.GetString(((MemoryStream)request.Body).ToArray()));
			Assert.Null(reader.ReadRequest());
		}

		[Fact]
		public void SaveAsWritesTheMessageWithOrWithoutItsHeaders()
		{
			using (TempFolder folder = new TempFolder())
			{
				XrtdRequest request = NewRequest();
				// With true, the start line and headers go to the file before the body; with
				// false, only the body does.
				request.SaveAs(folder.File("whole.xrtd"), true);
				request.SaveAs(folder.File("body.xrtd"), false);
				Assert.Equal("42 points", File.ReadAllText(folder.File("body.xrtd")));
				string whole = File.ReadAllText(folder.File("whole.xrtd"));
				Assert.StartsWith("SET /board/score\r\n", whole);
				Assert.Contains("Content-Length: 9\r\n", whole);
				Assert.EndsWith("\r\n\r\n42 points", whole);
			}
		}

		[Fact]
		public void SignedRequestsFailToVerifyOnceChanged()
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
			{
				XrtdRequest request = NewRequest();
				// The same two flags and header name go to Sign, with the private key, and to
				// VerifySignature, with the public one; changing the Name header, then the body,
				// or clearing the signature each makes verification fail.
				request.Sign(rsa.ToXmlString(true), true, true, "Name");
				string publicKey = rsa.ToXmlString(false);
				Assert.True(request.VerifySignature(publicKey, true, true, "Name"));

				request.Headers["Name"] = "guest";
				Assert.False(request.VerifySignature(publicKey, true, true, "Name"));
				request.Headers["Name"] = "home";
				request.Body = new MemoryStream(Encoding.ASCII.GetBytes("43 points"));
				Assert.False(request.VerifySignature(publicKey, true, true, "Name"));
				request.Signature = null;
				Assert.False(request.VerifySignature(publicKey, true, false, "Name"));
			}
		}

		[Fact]
		public void StatusMessagesAndHexUnescape()
		{
			Assert.Equal("Bad Request", XrtdStatus.StatusMessage(XrtdStatus.CodeBadRequest));
			// 306 has no entry, so the text falls back to Unknown Error; 299 has one only while it
			// is registered.
			Assert.Equal("Unknown Error", XrtdStatus.StatusMessage(306));
			XrtdStatus.RegisterStatus(299, "Board Busy");
			Assert.Equal("Board Busy", XrtdStatus.StatusMessage(299));
			XrtdStatus.UnregisterStatus(299);
			Assert.Equal("Unknown Error", XrtdStatus.StatusMessage(299));

			// %C3%A9 is é as two UTF-8 bytes, so escapes are decoded as UTF-8 bytes, not one
			// character each; an incomplete escape such as %3 is left as it is.
			Assert.Equal("a b\u00e9c", XrtdMessage.HexUnescape("a%20b%C3%A9c"));
			Assert.Equal("x%3", XrtdMessage.HexUnescape("x%3"));
			// With the second argument true, %23 stays escaped; without it, it becomes #.
			Assert.Equal("a%23b", XrtdMessage.HexUnescape("a%23b", true));
			Assert.Equal("a#b", XrtdMessage.HexUnescape("a%23b"));
		}

		private static string Packet(string command)
		{
			// A packet as the DataView adapter reads it: byte 0x02, the characters ABC, the
			// command, then byte 0x03.
			return "\x02" + "ABC" + command + "\x03";
		}

		[Fact]
		public void DataViewPacketsBecomeDataRequests()
		{
			XrtdSource source = XrtdSource.Create("tcp://127.0.0.1:1/?Protocol=dataview&Lines=2&Columns=10");
			IProtocolAdapter adapter = source.CreateAdapter();
			Assert.IsType<DataView>(adapter);

			byte[] buffer = new byte[1024];
			// The bytes before the first packet and the XX01 packet give no request, so four
			// packets yield three.
			string packets = "noise" + Packet("wr02003Hi") + Packet("XX01") + Packet("CL02") + Packet("CD");
			int bytes = Encoding.ASCII.GetBytes(packets, 0, packets.Length, buffer, 0);
			XrtdRequest[] requests = adapter.ProcessData(buffer, bytes).Cast<XrtdRequest>().ToArray();

			Assert.Equal(3, requests.Length);
			Assert.All(requests, r => Assert.Equal(DataView.DataMethod, r.Method));
			Assert.All(requests, r => Assert.Equal("Data", r.Headers[RtdHeaders.Command]));
			// The dropped packet has used a label too.
			Assert.Equal(new[] { "1", "3", "4" }, requests.Select(r => r.Headers[RtdHeaders.Label]));
			Assert.Equal(new[] { "12", "10", "0" }, requests.Select(r => r.Headers[RtdHeaders.Offset]));
			Assert.All(requests, r => Assert.Equal("0", r.Headers[RtdHeaders.DestinationBuffer]));
			Assert.All(requests, r => Assert.Equal("1", r.Headers[RtdHeaders.UpdateMode]));
			Assert.Equal("Hi", Encoding.ASCII.GetString(((MemoryStream)requests[0].Body).ToArray()));
			Assert.Equal(new string(' ', 10), Encoding.ASCII.GetString(((MemoryStream)requests[1].Body).ToArray()));
			Assert.Equal(20, requests[2].Body.Length);

			// The buffer is reused: only the bytes of this read count.
			bytes = Encoding.ASCII.GetBytes(Packet("CD"), 0, 7, buffer, 0);
			XrtdRequest[] next = adapter.ProcessData(buffer, bytes).Cast<XrtdRequest>().ToArray();
			Assert.Single(next);
			Assert.Equal("5", next[0].Headers[RtdHeaders.Label]);
		}

		[Fact]
		public void StandardAdapterReadsRequestsAcrossChunks()
		{
			// A tcp URI without a Protocol gives the standard adapter, which holds partial input
			// between calls and may return null when no request is complete, hence the check in
			// the lambda.
			IProtocolAdapter adapter = XrtdSource.Create("tcp://127.0.0.1:1/").CreateAdapter();
			Func<string, string[]> chunk = text =>
			{
				byte[] bytes = Encoding.ASCII.GetBytes(text);
				XrtdMessageCollection requests = adapter.ProcessData(bytes, bytes.Length);
				return requests == null ? new string[0] : requests.Cast<XrtdRequest>()
					.Select(r => r.Url + (r.Body == null ? "" : "=" + Encoding.ASCII.GetString(((MemoryStream)r.Body).ToArray()))).ToArray();
			};

			// A CR LF split between two chunks before the blank line.
			Assert.Empty(chunk("SET /a\r\nContent-Length: 2\r"));
			Assert.Empty(chunk("\n\r\n"));
			// The end of a body and a whole request in one chunk.
			Assert.Equal(new[] { "/a=ab", "/b" }, chunk("abGET /b\r\n\r\n"));
			// A short body and the next request after it, in the chunk of its headers.
			Assert.Equal(new[] { "/c=x", "/d" }, chunk("SET /c\r\nContent-Length: 1\r\n\r\nxGET /d\r\n\r\n"));
		}

		[Fact]
		public void EscapeToolEscapesAndUnescapes()
		{
			// Space, < and > become %20, %3C and %3E; null stays null and an empty string stays
			// empty.
			Assert.Equal("a%20b%3Cc%3E", EscapeTool.EscapeString("a b<c>"));
			Assert.Equal("a b<c>", EscapeTool.UnescapeString("a%20b%3Cc%3E"));
			Assert.Null(EscapeTool.EscapeString(null));
			Assert.Equal("", EscapeTool.UnescapeString(""));
		}

		public class Score : WebMethodInfoBase
		{
			public string Team;
			public int Points;
		}

		[Fact]
		public void WebMethodInfoGoesToXmlAndBack()
		{
			Score score = (Score)WebMethodInfoBase.CreateFromXml(new Score { Team = "home", Points = 42 }.ToXml(), typeof(Score));
			Assert.Equal("home", score.Team);
			Assert.Equal(42, score.Points);

			System.Data.DataSet data = new System.Data.DataSet("Scores");
			System.Data.DataTable table = data.Tables.Add("Score");
			table.Columns.Add("Points", typeof(int));
			table.Rows.Add(7);
			System.Data.DataSet back = WebMethodInfoBase.CreateDataSetFromXml(WebMethodInfoBase.DataSetToByteArray(data));
			// The value comes back as the string 7, not the int 7, so the column's type is not
			// kept through the bytes.
			Assert.Equal("7", back.Tables["Score"].Rows[0]["Points"]);
		}
	}
}
