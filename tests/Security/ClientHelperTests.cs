/*
 * Tests the client side of the signed web service protocol. ClientHelper keeps a client key pair
 * in a local key container and stores a server public key under a URL or container name. It signs
 * call authorizations and parameter lists with the client key, checks the server's signatures and
 * decrypts result data sets with a session key. The test plays the server with an RSA key of its
 * own and sends the session key and IV encrypted to the client's public key. The other tests cover
 * client authorization periods and reading security codes from SOAP faults.
 */
using System;
using System.Data;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using Privifen.Library.Security;
using Privifen.Library.Security.WebService;
using Xunit;

namespace Privifen.Tests.Security
{
	public class ClientHelperTests
	{
		/// <summary>
		/// Checks a signature the way a server would: PKCS#1 with SHA-1 against the client's public
		/// key XML.
		/// </summary>
		private static bool Verifies(string publicKey, byte[] hash, byte[] signature)
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				rsa.FromXmlString(publicKey);
				RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter(rsa);
				deformatter.SetHashAlgorithm("SHA1");
				return deformatter.VerifySignature(hash, signature);
			}
		}

		[Fact]
		public void ClientSessionSignsItsCallsAndReadsTheServersData()
		{
			string serverContainer = "test-server-" + Guid.NewGuid().ToString("N");
			using (RSACryptoServiceProvider server = new RSACryptoServiceProvider(1024))
			using (ClientHelper helper = new ClientHelper())
			{
				helper.Initialize("session-1");
				string clientKey = helper.GetClientPublicKeyInfo();
				Assert.True(ClientHelper.IsKeyStored(ClientHelper.LocalKeyContainerName));
				// A second helper reads the same stored client key, so the key pair outlives a
				// single instance; under a container name not yet saved it finds no server key.
				using (ClientHelper again = new ClientHelper())
				{
					again.Initialize("session-2");
					Assert.Equal(clientKey, again.GetClientPublicKeyInfo());
					Assert.False(again.LoadServerKeyInfo(serverContainer));
				}

				// Only the public half of the server key is stored; a fresh helper that loads this
				// container then accepts a header the server signed.
				helper.SaveServerKeyInfo(serverContainer, server.ToXmlString(false));
				AuthorizationHeader signedByServer = new AuthorizationHeader { CallAuthorization = AsymmetricEncryption.CreateHash("call") };
				signedByServer.Signature = AsymmetricEncryption.Sign(server, signedByServer.CallAuthorization);
				using (ClientHelper loaded = new ClientHelper())
				{
					// The stored key is the server's.
					Assert.True(loaded.LoadServerKeyInfo(serverContainer));
					loaded.VerifySignature(signedByServer);
				}

				// The server sends the session key and IV encrypted to the client's key.
				byte[] key = new byte[32], iv = new byte[16];
				// Fixed seeds give a repeatable 32-byte key and 16-byte IV; Encrypt with false
				// uses PKCS#1 v1.5 padding, and the helper decrypts both with the client's private
				// key.
				new Random(1).NextBytes(key);
				new Random(2).NextBytes(iv);
				using (RSACryptoServiceProvider client = new RSACryptoServiceProvider())
				{
					client.FromXmlString(clientKey);
					helper.SetSessionInfo(new SessionInfo { SymmetricKey = client.Encrypt(key, false), SymmetricIV = client.Encrypt(iv, false) });
				}

				// StartSession runs after SetSessionInfo; it signs a new 20-byte call
				// authorization with the client key and tags it with the session name given to
				// Initialize.
				AuthorizationHeader authorization = helper.StartSession();
				Assert.Equal("session-1", authorization.SessionName);
				Assert.Equal(20, authorization.CallAuthorization.Length);
				Assert.True(Verifies(clientKey, authorization.CallAuthorization, authorization.Signature));
				// The parameter signature covers the values in order, so the hash of 7 verifies
				// and the hash of 8 does not.
				ParametersSignatureHeader parameters = helper.SignParameters("scores", 7L);
				Assert.True(Verifies(clientKey, helper.CreateParametersHash(new object[] { "scores", 7L }), parameters.Signature));
				Assert.False(Verifies(clientKey, helper.CreateParametersHash(new object[] { "scores", 8L }), parameters.Signature));

				// The server answers with its own signature of a new call authorization.
				authorization.CallAuthorization = AsymmetricEncryption.CreateHash("next call");
				authorization.Signature = AsymmetricEncryption.Sign(server, authorization.CallAuthorization);
				// VerifySignature checks the header against the stored server key and throws
				// SecurityException once the authorization no longer matches its signature.
				helper.VerifySignature(authorization);
				authorization.CallAuthorization = AsymmetricEncryption.CreateHash("another call");
				Assert.Throws<SecurityException>(() => helper.VerifySignature(authorization));

				DataSet data = new DataSet("Results");
				data.Tables.Add("Score").Columns.Add("Points", typeof(int));
				data.Tables[0].Rows.Add(42);
				MemoryStream xml = new MemoryStream();
				// The data set is written with its schema, so the decrypted copy keeps Points as
				// an int and 42 compares equal as an int.
				data.WriteXml(xml, XmlWriteMode.WriteSchema);
				SymmetricEncryption encryption = new SymmetricEncryption();
				encryption.SetKeyInfo(key, iv);
				// SymmetricEncryption with the same key and IV produces the bytes that
				// DecryptDataSet turns back into the data set.
				DataSet decrypted = helper.DecryptDataSet(encryption.Encrypt(xml.ToArray()));
				Assert.Equal(42, decrypted.Tables["Score"].Rows[0]["Points"]);
			}
		}

		[Fact]
		public void ClientRowsAreAuthorizedWithinTheirPeriod()
		{
			SecureClientInfoDataSet.SecureClientInfoDataTable table = new SecureClientInfoDataSet.SecureClientInfoDataTable();
			SecureClientInfoDataSet.SecureClientInfoRow row = (SecureClientInfoDataSet.SecureClientInfoRow)table.NewRow();
			row.ClientId = Guid.NewGuid();
			row.StartDate = DateTime.Now.AddDays(-1);
			row.EndDate = DateTime.Now.AddDays(1);
			// A row is authorized while the current time lies between StartDate and EndDate; an
			// EndDate a minute in the past fails.
			Assert.True(SecureClientInfo.IsAuthorized(row));
			row.EndDate = DateTime.Now.AddMinutes(-1);
			Assert.False(SecureClientInfo.IsAuthorized(row));

			row.EndDate = DateTime.Now.AddDays(1);
			// MakeNotAuthorized sets StartDate to NotAuthorizedDate, which makes the row fail even
			// with an EndDate still ahead.
			SecureClientInfo.MakeNotAuthorized(row);
			Assert.Equal(SecureClientInfo.NotAuthorizedDate, row.StartDate);
			Assert.False(SecureClientInfo.IsAuthorized(row));
		}

		[Fact]
		public void SecurityCodesAreReadFromSoapFaults()
		{
			Exception unknown = new System.Web.Services.Protocols.SoapException("451 Unknown client", System.Web.Services.Protocols.SoapException.ClientFaultCode);
			Assert.Equal(SecurityCode.UnknownClient, HelperBase.GetSecurityCode(unknown));
			// The code is found even after the exception type prefix; a fault whose leading number
			// maps to no SecurityCode gives 0.
			Assert.Equal(SecurityCode.NotAuthorized, HelperBase.GetSecurityCode(new System.Web.Services.Protocols.SoapException("System.Web.Services.Protocols.SoapException: 452 No session\n  at Service.Call ()", System.Web.Services.Protocols.SoapException.ClientFaultCode)));
			Assert.Equal((SecurityCode)0, HelperBase.GetSecurityCode(new System.Web.Services.Protocols.SoapException("500 Server error", System.Web.Services.Protocols.SoapException.ServerFaultCode)));
		}
	}
}
