// Stand-in for the DDS query service, the maker's server, which can't be had here. It answers
// what Privifen.Library's DdsQueryService proxy sends, with the same SOAP actions, namespace and
// headers, and does the real work: it keeps the public keys of the clients that authorize, starts
// sessions whose symmetric key and IV it sends encrypted to the client's key, checks the client's
// signatures of each call, signs a new call authorization with its own key, and runs the queries
// through Privifen.Library's DataCommand on its own XML data file. Its state lives in memory.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Web;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using Privifen.Library.Data;
using Privifen.Library.Data.Did;
using Privifen.Library.Security;
using Privifen.Library.Security.WebService;

namespace Privifen.Stubs.DdsQueryService
{
	[WebService(Namespace = Ns)]
	[WebServiceBinding(Name = "QueryServiceSoap", Namespace = Ns)]
	public class QueryService : WebService
	{
		private const string Ns = "http://privifen.com/dds/";
		private const string ServerKeyContainer = "PrivifenDdsQueryServiceStandIn";

		private class Session
		{
			public SymmetricEncryption Encryption = new SymmetricEncryption();
			public byte[] CallAuthorization;
		}

		private static readonly object stateLock = new object();
		private static readonly Dictionary<Guid, string> clientKeys = new Dictionary<Guid, string>();
		private static readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
		private static readonly Dictionary<long, DataCommand> queries = new Dictionary<long, DataCommand>();
		private static long lastQueryId;
		private static readonly string serverKey = RsaKeyStore.LoadKeyInfo(ServerKeyContainer, true, true);
		private static readonly HelperBase hashing = new HelperBase { ExtraSerializedTypes = new Type[] { typeof(DataCommand) } };

		public ClientIdentificationHeader ClientIdentificationInfo;
		public AuthorizationHeader AuthorizationInfo;
		public ParametersSignatureHeader ParameterSigningInfo;

		[WebMethod]
		[SoapHeader("ClientIdentificationInfo")]
		[SoapDocumentMethod(Ns + "Authorize", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public XmlNode Authorize(string name, XmlNode publicKeyXml)
		{
			lock (stateLock)
			{
				clientKeys[ClientIdentificationInfo.ClientId] = publicKeyXml.OuterXml;
			}
			XmlDocument document = new XmlDocument();
			using (RSACryptoServiceProvider server = ServerProvider())
			{
				document.LoadXml(server.ToXmlString(false));
			}
			return document.DocumentElement;
		}

		[WebMethod]
		[SoapHeader("ClientIdentificationInfo")]
		[SoapHeader("AuthorizationInfo", Direction = SoapHeaderDirection.InOut)]
		[SoapDocumentMethod(Ns + "StartSession", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public SessionInfo StartSession()
		{
			string clientKey = ClientKey();
			CheckSignature(clientKey, AuthorizationInfo.CallAuthorization, AuthorizationInfo.Signature);

			Session session = new Session();
			byte[] key = new byte[32], iv = new byte[16];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(key);
				random.GetBytes(iv);
			}
			session.Encryption.SetKeyInfo(key, iv);
			lock (stateLock)
			{
				sessions[SessionKey()] = session;
			}

			SessionInfo answer = new SessionInfo();
			using (RSACryptoServiceProvider client = new RSACryptoServiceProvider())
			{
				client.FromXmlString(clientKey);
				answer.SymmetricKey = client.Encrypt(key, false);
				answer.SymmetricIV = client.Encrypt(iv, false);
			}
			AuthorizeNextCall(session);
			return answer;
		}

		[WebMethod]
		[SoapDocumentMethod(Ns + "Ping", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string Ping(string textIn)
		{
			return textIn;
		}

		[WebMethod]
		[SoapHeader("ParameterSigningInfo")]
		[SoapHeader("ClientIdentificationInfo")]
		[SoapHeader("AuthorizationInfo", Direction = SoapHeaderDirection.InOut)]
		[SoapDocumentMethod(Ns + "GetDID", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public DataSet GetDID(string didName)
		{
			Session session = CheckCall(didName);
			string folder = Setting("DidFolder");
			string path = folder.Length > 0 ? Path.Combine(folder, didName + "." + DataInterfaceDefinition.DidFileExtension) : DataInterfaceDefinition.GetDidPath(didName);
			DataInterfaceDefinition did = new DataInterfaceDefinition();
			did.Load(path);
			AuthorizeNextCall(session);
			return did;
		}

		[WebMethod]
		[SoapHeader("AuthorizationInfo", Direction = SoapHeaderDirection.InOut)]
		[SoapHeader("ClientIdentificationInfo")]
		[SoapHeader("ParameterSigningInfo")]
		[SoapDocumentMethod(Ns + "ExecuteQuery", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public DataSet ExecuteQuery(DataCommand command)
		{
			Session session = CheckCall(command);

			// The query runs on this service's own data.
			DataCommand local = command.Clone();
			local.Source.Provider = KnownProvider.XmlFile;
			local.Source.ConnectionString = Setting("DataFile");
			DataSet results = local.ExecuteQuery();

			long queryId;
			lock (stateLock)
			{
				queryId = ++lastQueryId;
				queries[queryId] = command;
			}
			results.ExtendedProperties[DataCommand.QueryIdValueName] = queryId.ToString();

			MemoryStream xml = new MemoryStream();
			results.WriteXml(xml, XmlWriteMode.WriteSchema);
			DataSet answer = new DataSet("Results");
			answer.Tables.Add("Results").Columns.Add("Data", typeof(byte[]));
			answer.Tables[0].Rows.Add(session.Encryption.Encrypt(xml.ToArray()));
			AuthorizeNextCall(session);
			return answer;
		}

		[WebMethod]
		[SoapHeader("AuthorizationInfo", Direction = SoapHeaderDirection.InOut)]
		[SoapHeader("ParameterSigningInfo")]
		[SoapHeader("ClientIdentificationInfo")]
		[SoapDocumentMethod(Ns + "UnregisterQuery", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public void UnregisterQuery(long queryId)
		{
			Session session = CheckCall(queryId);
			lock (stateLock)
			{
				if (!queries.Remove(queryId))
				{
					throw new SoapException("Unknown query " + queryId, SoapException.ClientFaultCode);
				}
			}
			AuthorizeNextCall(session);
		}

		private static RSACryptoServiceProvider ServerProvider()
		{
			RSACryptoServiceProvider server = new RSACryptoServiceProvider();
			server.FromXmlString(serverKey);
			return server;
		}

		private static string Setting(string name)
		{
			string value = ConfigurationManager.AppSettings[name] ?? "";
			return value.Length > 0 ? Path.Combine(HttpRuntime.AppDomainAppPath, value) : value;
		}

		private static SoapException Fault(SecurityCode code, string text)
		{
			return new SoapException((int)code + " " + text, SoapException.ClientFaultCode);
		}

		private string ClientKey()
		{
			lock (stateLock)
			{
				string key;
				if (ClientIdentificationInfo == null || !clientKeys.TryGetValue(ClientIdentificationInfo.ClientId, out key))
				{
					throw Fault(SecurityCode.UnknownClient, "Unknown client");
				}
				return key;
			}
		}

		private string SessionKey()
		{
			return ClientIdentificationInfo.ClientId + "/" + AuthorizationInfo.SessionName;
		}

		private static void CheckSignature(string publicKey, byte[] hash, byte[] signature)
		{
			if (hash == null || signature == null || !AsymmetricEncryption.VerifySignature(publicKey, hash, Convert.ToBase64String(signature)))
			{
				throw Fault(SecurityCode.NotAuthorized, "Signature not valid");
			}
		}

		/// <summary>
		/// A call of a session: the client has signed the call authorization that this service
		/// issued last, and the parameters.
		/// </summary>
		private Session CheckCall(params object[] parameters)
		{
			string clientKey = ClientKey();
			Session session;
			lock (stateLock)
			{
				if (!sessions.TryGetValue(SessionKey(), out session))
				{
					throw Fault(SecurityCode.NotAuthorized, "No session");
				}
			}
			if (Convert.ToBase64String(AuthorizationInfo.CallAuthorization) != Convert.ToBase64String(session.CallAuthorization))
			{
				throw Fault(SecurityCode.NotAuthorized, "Call not authorized");
			}
			CheckSignature(clientKey, AuthorizationInfo.CallAuthorization, AuthorizationInfo.Signature);

			CheckSignature(clientKey, hashing.CreateParametersHash(parameters), ParameterSigningInfo.Signature);
			return session;
		}

		/// <summary>
		/// Answers the authorization header with a new call authorization signed by this service.
		/// </summary>
		private void AuthorizeNextCall(Session session)
		{
			session.CallAuthorization = AsymmetricEncryption.CreateHash(Guid.NewGuid().ToByteArray());
			AuthorizationInfo.CallAuthorization = session.CallAuthorization;
			using (RSACryptoServiceProvider server = ServerProvider())
			{
				AuthorizationInfo.Signature = AsymmetricEncryption.Sign(server, session.CallAuthorization);
			}
		}
	}
}
