using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using Privifen.Library.Data.Clients;

namespace Privifen.Tests.Dds
{
	/// <summary>
	/// The stand-in DDS query service of stubs/ on 127.0.0.1, serving a site of its own in a temp
	/// folder: the XML data file and the DID folder that the tests write there.
	/// </summary>
	public sealed class DdsStandIn : IDisposable
	{
		public readonly TempFolder Site = new TempFolder();
		public readonly string Url;
		private readonly Process process;

		public DdsStandIn()
		{
			string stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "DdsQueryService"));
			Directory.CreateDirectory(Path.Combine(Site.Path, "ddsws"));
			File.Copy(Path.Combine(stub, "ddsws", "queryservice.asmx"), Path.Combine(Site.Path, "ddsws", "queryservice.asmx"));
			Directory.CreateDirectory(Path.Combine(Site.Path, "bin"));
			foreach (string file in Directory.GetFiles(Path.Combine(stub, "bin")))
				File.Copy(file, Path.Combine(Site.Path, "bin", Path.GetFileName(file)));
			Directory.CreateDirectory(Path.Combine(Site.Path, "dids"));
			Site.File("data.xml", Data.DataCommandTests.Scores);
			Site.File("Web.config",
				"<configuration><appSettings><add key=\"DataFile\" value=\"data.xml\" /><add key=\"DidFolder\" value=\"dids\" /></appSettings>" +
				"<system.web><compilation debug=\"false\" /></system.web></configuration>");

			int port = Communications.Net.FreeTcpPort();
			Url = "http://127.0.0.1:" + port + "/ddsws/queryservice.asmx";
			// A server key that an earlier run kept for this address is not this service's.
			CspParameters keyContainer = new CspParameters { KeyContainerName = Url, Flags = CspProviderFlags.UseMachineKeyStore };
			using (RSACryptoServiceProvider stale = new RSACryptoServiceProvider(keyContainer))
			{
				stale.PersistKeyInCsp = false;
				stale.Clear();
			}
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Site.Path, "bin", "Privifen.Stubs.DdsQueryService.dll") + "\" " + port);
			start.UseShellExecute = false;
			process = Process.Start(start);

			DdsQueryService ping = new DdsQueryService(Guid.NewGuid(), "ping", "ping");
			ping.Url = Url;
			for (int attempt = 0; ; attempt++)
			{
				try
				{
					ping.Ping("ready");
					break;
				}
				catch (Exception)
				{
					if (attempt == 100) throw;
					Thread.Sleep(200);
				}
			}
		}

		public void Dispose()
		{
			if (!process.HasExited) process.Kill();
			process.Dispose();
			Site.Dispose();
		}
	}
}
