/*
 * Holds the client side of a signed web service exchange. An RSA key pair loaded from the local
 * machine key container signs outgoing data, and the server's public key verifies what comes back.
 * Initialize must run first: it stores the session name and builds the client provider and its
 * SHA1 PKCS#1 signature formatter. SaveServerKeyInfo or LoadServerKeyInfo then builds the server
 * provider and deformatter that VerifySignature needs. SetSessionInfo decrypts a symmetric key and
 * IV that arrive encrypted to the client key, and passes them to the symmetric encryption.
 */
namespace Privifen.Library.Security.WebService
{
  using System;
  using System.Runtime.InteropServices;
  using System.Security.Cryptography;
  using System.Xml;

  public class ClientHelper : HelperBase, IDisposable
  {
    #region Declarations

    public const string LocalKeyContainerName = "LocalMachineWebServiceClient";

    const uint cryptMachineKeySet = 0x00000020;
    const string providerName = "Microsoft Enhanced Cryptographic Provider v1.0"; // MS_ENHANCED_PROV

    string sessionName;
    string clientKeyInfo;
    string serverKeyInfo;
    AsymmetricSignatureFormatter clientSignatureFormatter;
    AsymmetricSignatureDeformatter serverSignatureDeformatter;

    [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
    static extern bool CryptAcquireContext(ref IntPtr hProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);

    [DllImport("advapi32.dll")]
    static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);

    #endregion

    #region Constructors

    public ClientHelper()
    {
    }

    ~ClientHelper()
    {
      Dispose(false);
    }

    #endregion

    #region Public

    public override void Dispose()
    {
      base.Dispose();
    }

    /// <summary>
    /// The formatter and deformatter are released only on an explicit Dispose, because during
    /// finalization they may already be finalized. Each field is cleared only when SafeDispose
    /// reports true, and the base class runs in both cases.
    /// </summary>
    public override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (SafeDispose(clientSignatureFormatter))
        {
          clientSignatureFormatter = null;
        }

        if (SafeDispose(serverSignatureDeformatter))
        {
          serverSignatureDeformatter = null;
        }
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Call method -for client only
    /// </summary>
    public string SessionName
    {
      get
      {
        return sessionName;
      }
    }

    /// <summary>
    /// Call method -for client only
    /// </summary>
    public void Initialize(string sessionName)
    {
      // The session name is kept for StartSession, which copies it into each header it builds.
      this.sessionName = sessionName;

      LoadClientKeyInfo();

      // The client formatter exists only after this call, so every signing method depends on
      // Initialize having run.
      CreateClientProvider(this.clientKeyInfo);
    }

    /// <summary>
    /// Call method -for client only
    /// This is static and uses the machine key store
    /// so that we don't have to keep copying around key BLOBs
    /// </summary>
    /// <param name="keyContainerName"></param>
    /// <returns></returns>
    public static bool IsKeyStored(string keyContainerName)
    {
      return RsaKeyStore.IsKeyStored(keyContainerName);
    }

    /// <summary>
    /// Call method -for client only
    /// </summary>
    /// <param name="serverKeyInfo">BLOB</param>
    public void SaveServerKeyInfo(string serverKeyContainerName, string serverKeyInfo)
    {
      // The key is saved to the named container and also kept in the field, so a later
      // LoadServerKeyInfo returns at once without reading the store.
      RsaKeyStore.SaveKeyInfo(serverKeyContainerName, serverKeyInfo);
      this.serverKeyInfo = serverKeyInfo;
      CreateServerProvider(serverKeyInfo);
    }

    public void SetSessionInfo(SessionInfo sessionInfo)
    {
      // The session info object is created once and then reused; each call replaces only its key
      // and IV.
      if (this.sessionInfo == null)
      {
        this.sessionInfo = new SessionInfo();
      }

      RSACryptoServiceProvider p = (RSACryptoServiceProvider)clientProvider;

      // Key and IV arrive encrypted to the client's public key with PKCS#1 v1.5 padding (false),
      // so only the client's private key can recover them.
      this.sessionInfo.SymmetricKey = p.Decrypt(sessionInfo.SymmetricKey, false);
      this.sessionInfo.SymmetricIV = p.Decrypt(sessionInfo.SymmetricIV, false);
      symmetricEncryption.SetKeyInfo(this.sessionInfo.SymmetricKey, this.sessionInfo.SymmetricIV);
    }

    public byte[] DecryptKeyInfo(byte[] keyInfo)
    {
      RSACryptoServiceProvider p = (RSACryptoServiceProvider)clientProvider;

      return p.Decrypt(keyInfo, false);
    }

    public string GetClientPublicKeyInfo()
    {
      // Passing false exports only the public modulus and exponent; the private key stays out of
      // this XML.
      return clientProvider.ToXmlString(false);
    }

    public System.Xml.XmlNode GetClientPublicKeyInfoNode()
    {
      return GetNodeFromString(GetClientPublicKeyInfo());
    }

    public virtual bool LoadServerKeyInfo(string serverKeyContainerName)
    {
      if (serverKeyInfo != null)
      {
        // already loaded as a result of SaveServerKeyInfo
        return true;
      }

      this.serverKeyInfo = RsaKeyStore.LoadKeyInfo(serverKeyContainerName);
      // False means the container held no key. No server provider is built in that case, so
      // VerifySignature cannot run yet.
      if (serverKeyInfo == null)
      {
        return false;
      }

      CreateServerProvider(serverKeyInfo);
      return true;
    }

    public virtual AuthorizationHeader StartSession()
    {

      AuthorizationHeader output = new AuthorizationHeader();
      output.SessionName = this.sessionName;
      // The authorization is filled in before signing, because the signature covers
      // CallAuthorization.
      CreateCallAuthorization(output);
      SignCallAuthorization(output);

      return output;
    }

    public virtual void SignCallAuthorization(AuthorizationHeader authorizationInfo)
    {
      authorizationInfo.Signature = clientSignatureFormatter.CreateSignature(authorizationInfo.CallAuthorization);
    }

    public virtual void VerifySignature(AuthorizationHeader authorizationInfo)
    {
      // A failed check throws through ThrowSecurityException instead of returning false.
      if (!serverSignatureDeformatter.VerifySignature(authorizationInfo.CallAuthorization, authorizationInfo.Signature))
      {
        ThrowSecurityException("Server signature not valid");
      }
    }

    public ParametersSignatureHeader SignParameters(params object[] parameters)
    {
      ParametersSignatureHeader signatureInfo = new ParametersSignatureHeader();

      // The three Sign methods differ only in how the parameters are hashed; each one signs the
      // resulting hash with the client key.
      byte[] hash = CreateParametersHash(parameters);
      signatureInfo.Signature = clientSignatureFormatter.CreateSignature(hash);

      return signatureInfo;
    }

    public ParametersSignatureHeader PollSignParameters(params object[] parameters)
    {
      ParametersSignatureHeader signatureInfo = new ParametersSignatureHeader();

      byte[] hash = PollCreateParametersHash(parameters);
      signatureInfo.Signature = clientSignatureFormatter.CreateSignature(hash);

      return signatureInfo;
    }

    public ParametersSignatureHeader UploadLogSignParameters(params object[] parameters)
    {
      ParametersSignatureHeader signatureInfo = new ParametersSignatureHeader();

      byte[] hash = UploadLogCreateParametersHash(parameters);
      signatureInfo.Signature = clientSignatureFormatter.CreateSignature(hash);

      return signatureInfo;
    }

    #endregion

    #region Protected

    protected virtual void LoadClientKeyInfo()
    {
      clientKeyInfo = RsaKeyStore.LoadKeyInfo(ClientHelper.LocalKeyContainerName, true, true);
    }

    protected virtual void CreateClientProvider(string clientKeyInfo)
    {
      // The size argument is passed, but FromXmlString then imports the stored key, so the size of
      // the stored key is what applies.
      clientProvider = new RSACryptoServiceProvider(AsymmetricCryptography.RSAKeySize);
      clientProvider.FromXmlString(clientKeyInfo);
      clientSignatureFormatter = new RSAPKCS1SignatureFormatter(clientProvider);
      // The formatter signs the hash bytes exactly as given and only records the algorithm, so
      // callers must hash with SHA1 for the signature to verify.
      clientSignatureFormatter.SetHashAlgorithm("SHA1");
    }

    protected virtual void CreateServerProvider(string serverKeyInfo)
    {
      serverProvider = new RSACryptoServiceProvider(AsymmetricCryptography.RSAKeySize);
      serverProvider.FromXmlString(serverKeyInfo);
      serverSignatureDeformatter = new RSAPKCS1SignatureDeformatter(serverProvider);
      // SHA1 here must match the algorithm the server signed with, or every server signature fails
      // verification.
      serverSignatureDeformatter.SetHashAlgorithm("SHA1");
    }

    #endregion Protected
  }
}
