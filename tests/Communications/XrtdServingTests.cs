/*
 * Serves through an XrtdEngine, with the RecordingAgent mapped to ping, over tcp, telnet, http and
 * udp on free local ports. Each test sends raw text with the Net helpers and checks both what the
 * agent records and the reply on the wire. xUnit makes a new instance, and so a new engine, for
 * each test and disposes it afterwards. Every source is added before Start, and the last test also
 * sends through a second engine acting as the client.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Privifen.Library.Communications.Xrtd;
using Xunit;

namespace Privifen.Tests.Communications
{
	// The requests carry a User-Agent: the engine names its entry assembly otherwise, and the test
	// host runs the tests in an application domain that has none.
	public class XrtdServingTests : IDisposable
	{
		private readonly XrtdEngine engine = new XrtdEngine();
		private readonly RecordingAgent agent = new RecordingAgent();

		public XrtdServingTests()
		{
			engine.MapMethod("ping", agent);
		}

		public void Dispose()
		{
			engine.Dispose();
		}

		/// <summary>
		/// Takes a free port and adds a source on it; the caller starts the engine once all sources
		/// are added.
		/// </summary>
		private int Serve(string scheme, string query = "")
		{
			int port = Net.FreeTcpPort();
			engine.AddSource(scheme + "://127.0.0.1:" + port + "/" + query);
			return port;
		}

		[Fact]
		public void ServesXrtdOverTcp()
		{
			int port = Serve("tcp", "?Protocol=xrtd");
			engine.Start();
			using (TcpClient client = Net.Connect(port))
			{
				// The query's zone and by become headers, with %20 and %26 decoded, and the URL
				// keeps only /status. PING is served although ping was mapped, and the reply is
				// read until pong, the four-byte body that ContentLength reports.
				string reply = Net.Send(client, "PING /status?zone=north&by=Norworth%20%26%20Von&method=ping\r\nUser-Agent: test\r\nName: board\r\nContent-Length: 5\r\n\r\nhello", "pong");
				XrtdRequest request = agent.Wait();
				Assert.Equal("PING", request.Method);
				Assert.Equal("/status", request.Url);
				Assert.Equal("north", request.Headers["zone"]);
				Assert.Equal("Norworth & Von", request.Headers["by"]);
				Assert.Equal("board", request.Headers["Name"]);
				Assert.Equal("localhost", request.Host);
				Assert.Equal("hello", agent.Body);

				XrtdResponse response = new XrtdReader(reply).ReadResponse();
				Assert.Equal(200, response.StatusCode);
				Assert.Equal("OK", response.StatusDescription);
				Assert.Equal("4", response.ContentLength);

				// A method with no mapping gets 400 Bad Request, and this reply is read only until
				// the blank line after its headers.
				reply = Net.Send(client, "UNKNOWN /\r\nUser-Agent: test\r\n\r\n", "\r\n\r\n");
				Assert.StartsWith("RESPONSE 400 Bad Request\r\n", reply);

				// Once this side has closed its half, the session closes the connection.
				client.Client.Shutdown(SocketShutdown.Send);
				Assert.Equal(0, client.GetStream().Read(new byte[1], 0, 1));
			}
		}

		[Fact]
		public void ServesTelnetWithABannerAndHttpWithStatusLinesAndErrorPages()
		{
			int telnetPort = Serve("telnet");
			int httpPort = Serve("http");
			engine.Start();
			using (TcpClient client = Net.Connect(telnetPort))
			{
				// The telnet source sends its banner, ending in a blank line, before it reads any
				// request.
				string banner = Net.ReadUntil(client.GetStream(), "\r\n\r\n");
				Assert.StartsWith("Privifen.Library\t", banner);
				Assert.Contains("Copyright Privifen, Inc.", banner);
				Assert.StartsWith("RESPONSE 200 OK", Net.Send(client, "PING /\r\nUser-Agent: test\r\n\r\n", "pong"));
			}
			using (TcpClient client = Net.Connect(httpPort))
			{
				Assert.StartsWith("HTTP/1.1 200 OK\r\n", Net.Send(client, "PING / HTTP/1.1\r\nHost: board\r\nUser-Agent: test\r\n\r\n", "pong"));
				// A GET with no mapped method gets an HTML error page, read here until its closing
				// tag.
				string page = Net.Send(client, "GET /missing HTTP/1.1\r\nHost: board\r\nUser-Agent: test\r\n\r\n", "</HTML>\r\n");
				XrtdResponse response = new XrtdReader(page).ReadResponse();
				Assert.Equal(XrtdScheme.Http, response.Scheme);
				Assert.Equal(400, response.StatusCode);
				Assert.Equal("text/html", response.ContentType);
				Assert.Contains("<H1>400 Bad Request</H1>", page);
			}
		}

		[Fact]
		public void ServesUdpAndAnswersTheSender()
		{
			int port = Net.FreeUdpPort();
			engine.AddSource("udp://127.0.0.1:" + port + "/");
			engine.Start();
			using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			{
				// A datagram that the adapter can't read is dropped, and the next is served.
				byte[] datagram = Encoding.ASCII.GetBytes("PING /u\r\nUser-Agent: test\r\nContent-Length: many\r\n\r\n");
				client.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Loopback, port));
				datagram = Encoding.ASCII.GetBytes("PING /u\r\nUser-Agent: test\r\nName: datagram\r\n\r\n");
				client.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Loopback, port));
				XrtdRequest request = agent.Wait();
				Assert.Equal("datagram", request.Headers["Name"]);
				// From names the sending socket's local end point, which is where the reply below
				// arrives.
				Assert.Equal("udp://" + client.Client.LocalEndPoint, request.From);

				// The timeout keeps Receive from blocking the test for good if no reply comes.
				client.Client.ReceiveTimeout = 10000;
				IPEndPoint from = null;
				string reply = Encoding.ASCII.GetString(client.Receive(ref from));
				Assert.StartsWith("RESPONSE 200 OK", reply);
				Assert.EndsWith("\r\n\r\npong", reply);
			}
		}

		[Fact]
		public void SendsRequestsOnThroughTheTcpAndUdpAgents()
		{
			int tcpPort = Serve("tcp");
			int udpPort = Net.FreeUdpPort();
			engine.AddSource("udp://127.0.0.1:" + udpPort + "/");
			engine.Start();
			Net.Connect(tcpPort).Close();
			XrtdEngine sender = new XrtdEngine();

			foreach (string host in new[] { "tcp://127.0.0.1:" + tcpPort, "udp://127.0.0.1:" + udpPort })
			{
				XrtdRequest request = new XrtdRequest();
				request.Method = "PING";
				request.Url = "/on";
				request.Host = host;
				request.UserAgent = "test";
				request.Headers["Name"] = host;
				request.ContentLength = "3";
				// Left at its end, as Sign leaves it.
				request.Body = new System.IO.MemoryStream();
				request.Body.Write(Encoding.ASCII.GetBytes("abc"), 0, 3);

				// DispatchRequest sends the request on to the tcp or udp address in Host and
				// returns the response read back; Content-Length 3 matches the three bytes abc.
				XrtdResponse response = sender.DispatchRequest(null, request);

				Assert.Equal(200, response.StatusCode);
				Assert.Equal(host, agent.Wait().Headers["Name"]);
				Assert.Equal("abc", agent.Body);
			}
		}
	}
}
