/*
 * Tests two XRTD sources. A named-pipe source must answer one request on each of two connections
 * in turn and hand its URL and body to the mapped agent. The RS-232 source takes its port settings
 * from the query of its URI without opening the port.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using Privifen.Library.Communications.Rs232;
using Privifen.Library.Communications.Xrtd;
using Xunit;

namespace Privifen.Tests.Communications
{
	public class TransportTests
	{
		[Fact]
		public void PipeSourceServesOneRequestForEachConnection()
		{
			// A new pipe name on each run keeps the test apart from any other pipe on the machine.
			string name = "xrtd-" + Guid.NewGuid().ToString("N");
			RecordingAgent agent = new RecordingAgent();
			using (XrtdEngine engine = new XrtdEngine())
			{
				engine.MapMethod("PING", agent);
				Assert.IsType<XrtdPipeSource>(engine.AddSource("pipe://localhost/" + name));
				engine.Start();

				for (int i = 0; i < 2; i++)
				{
					using (NamedPipeClientStream client = new NamedPipeClientStream(".", name, PipeDirection.InOut))
					{
						client.Connect(10000);
						byte[] request = Encoding.ASCII.GetBytes("PING /pipe\r\nUser-Agent: test\r\nContent-Length: 4\r\n\r\nbody");
						client.Write(request, 0, request.Length);
						// ReadToEnd returns only once the source closes its end, so each reply
						// ends its connection and the next pass needs a new one.
						string reply = new StreamReader(client, Encoding.ASCII).ReadToEnd();

						Assert.Equal("/pipe", agent.Wait().Url);
						Assert.Equal("body", agent.Body);
						Assert.StartsWith("RESPONSE 200 OK\r\n", reply);
						Assert.EndsWith("\r\n\r\npong", reply);
					}
				}
			}
		}

		[Fact]
		public void SerialSourceTakesItsPortSettingsFromTheUri()
		{
			const string transport = "rs232://com3?baud=19200&databits=7&stopbits=1.5&parity=even";
			Assert.IsType<XrtdRs232Source>(XrtdSource.Create(transport));
			Assert.Throws<ArgumentOutOfRangeException>(() => new XrtdRs232Source("tcp://127.0.0.1:1/"));

			Rs232Port port = new Rs232Port();
			XrtdRs232Source.SetPortProperties(port, transport);
			Assert.Equal("com3", port.Port);
			Assert.Equal(19200, port.Baud);
			Assert.Equal(7, port.DataBits);
			Assert.Equal(DataStopBit.OneFive, port.StopBits);
			Assert.Equal(DataParity.Even, port.Parity);
			Assert.False(port.IsOpen());
		}
	}
}
