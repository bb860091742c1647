/*
 * Runs DataCommand and DdsQueryService against a live web service from the DdsStandIn class
 * fixture, which all tests in the class share. A command whose connection string is the service
 * URL counts as Dds and runs on the service. A proxy authorizes before it starts a session; its
 * calls are then signed, and the service's replies are checked against the stored server key.
 * Query ids returned in ExtendedProperties let the tests unregister queries and confirm that the
 * service no longer knows them.
 */
using System;
using System.Data;
using System.Linq;
using System.Security;
using System.Web.Services.Protocols;
using Privifen.Library.Data;
using Privifen.Library.Data.Clients;
using Privifen.Library.Data.Did;
using Privifen.Library.Security.WebService;
using Xunit;

namespace Privifen.Tests.Dds
{
	public class DdsTests : IClassFixture<DdsStandIn>
	{
		private readonly DdsStandIn service;

		public DdsTests(DdsStandIn service)
		{
			this.service = service;
		}

		/// <summary>
		/// Each proxy gets a fresh session name, so tests never share a session; the URL defaults
		/// to the fixture's.
		/// </summary>
		private DdsQueryService Proxy(Guid clientId, string url = null)
		{
			DdsQueryService proxy = new DdsQueryService(clientId, "test client", "session-" + Guid.NewGuid().ToString("N"));
			proxy.Url = url ?? service.Url;
			return proxy;
		}

		[Fact]
		public void DataCommandsRunOnTheServiceAndAreUnregisteredWhenStopped()
		{
			// A line break in the command is signed as the service reads it.
			DataCommand command = new DataCommand(KnownProvider.XmlFile, service.Url, "SELECT Name, Points\r\nFROM Team WHERE Period = @period ORDER BY Name");
			command.AddParameter("period", 2);
			// With the service URL as connection string, IsDds reports true and ExecuteQuery runs
			// on the service, which returns the query id in ExtendedProperties.
			Assert.True(command.IsDds());

			DataSet results = command.ExecuteQuery();
			Assert.Equal(new[] { "Guest", "Home" }, results.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
			long firstId = Convert.ToInt64(results.ExtendedProperties[DataCommand.QueryIdValueName]);
			long queryId = Convert.ToInt64(command.ExecuteQuery().ExtendedProperties[DataCommand.QueryIdValueName]);

			command.Stop();
			// The probe uses a second client that has authorized and started a session, so the
			// faults that follow come from unknown query ids, not from a missing session.
			DdsQueryService other = Proxy(Guid.NewGuid());
			other.Authorize();
			other.StartSession();
			// Both queries are gone: the second run unregistered the first, and Stop the second.
			Assert.Throws<SoapException>(() => other.UnregisterQuery(firstId));
			Assert.Throws<SoapException>(() => other.UnregisterQuery(queryId));
			command.Dispose();
		}

		[Fact]
		public void ProxySessionsAuthorizeSignAndVerify()
		{
			// A client that the service does not know gets the 451 fault, authorizes, and then succeeds.
			Guid clientId = Guid.NewGuid();
			DdsQueryService proxy = Proxy(clientId);
			proxy.Authorize();
			DdsQueryService stranger = Proxy(Guid.NewGuid());
			SoapException fault = Assert.Throws<SoapException>(() => stranger.StartSession());
			Assert.Equal(SecurityCode.UnknownClient, HelperBase.GetSecurityCode(fault));
			Assert.NotNull(stranger.StartSession());

			proxy.StartSession();
			DataInterfaceDefinition did = DataInterfaceDefinition.LoadNewDid();
			// GetDID finds the file in the site's dids folder by its name without the .did suffix;
			// Query1 is the template's first query.
			did.Save(System.IO.Path.Combine(service.Site.Path, "dids", "scores.did"));
			DataSet answered = proxy.GetDID("scores");
			Assert.Equal("Query1", answered.Tables["Query"].Rows[0]["name"]);

			DataCommand command = new DataCommand(KnownProvider.XmlFile, service.Url, "Name = 'Away'");
			// A bare filter command also runs through the proxy directly; unregistering its id
			// works once and faults the second time.
			DataSet results = proxy.ExecuteQuery(command);
			Assert.Equal("30", results.Tables[0].Rows[0]["Points"]);
			long queryId = Convert.ToInt64(results.ExtendedProperties[DataCommand.QueryIdValueName]);
			proxy.UnregisterQuery(queryId);
			Assert.Throws<SoapException>(() => proxy.UnregisterQuery(queryId));
		}

		[Fact]
		public void AReplyThatTheServerDidNotSignIsRefused()
		{
			Guid clientId = Guid.NewGuid();
			Proxy(clientId).Authorize();

			// The same service under another address, whose stored server key is a wrong one.
			string url = service.Url + "?signed=wrong";
			using (System.Security.Cryptography.RSACryptoServiceProvider wrong = new System.Security.Cryptography.RSACryptoServiceProvider(1024))
			using (ClientHelper helper = new ClientHelper())
			{
				// Storing another key for this URL makes the client check the server's real
				// signature against the wrong key, which ends in a SecurityException on the client
				// rather than a SOAP fault.
				helper.SaveServerKeyInfo(url, wrong.ToXmlString(false));
			}
			Assert.Throws<SecurityException>(() => Proxy(clientId, url).StartSession());
		}
	}
}
