namespace Privifen.Library.Security.WebService
{
  using System;
  using System.Data;
  using System.IO;
  using System.Security;
  using System.Security.Cryptography;
  using System.Text;
  using System.Web.Services.Protocols;
  using System.Xml;
  using System.Xml.Serialization;

  /// <summary>
  /// Keys, session and hashing shared by the helpers of the signed web-service calls.
  /// </summary>
  public class HelperBase : IDisposable
  {
    #region Declarations

    protected SessionInfo sessionInfo;
    protected AsymmetricAlgorithm clientProvider;
    protected AsymmetricAlgorithm serverProvider;
    protected SymmetricEncryption symmetricEncryption = new SymmetricEncryption();

    Type[] extraSerializedTypes = new Type[0];
    XmlSerializer parametersSerializer;

    #endregion

    #region Public

    /// <summary>
    /// Types, beside the basic ones, that the parameters of a signed call can hold.
    /// </summary>
    public Type[] ExtraSerializedTypes
    {
      get { return extraSerializedTypes; }
      set
      {
        extraSerializedTypes = value;
        parametersSerializer = null;
      }
    }

    public virtual void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    public virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (SafeDispose(clientProvider))
        {
          clientProvider = null;
        }

        if (SafeDispose(serverProvider))
        {
          serverProvider = null;
        }

        SafeDispose(symmetricEncryption);
      }
    }

    /// <summary>
    /// Disposes the object when it is disposable; false when that throws.
    /// </summary>
    public static bool SafeDispose(object disposable)
    {
      try
      {
        IDisposable item = disposable as IDisposable;
        if (item != null)
        {
          item.Dispose();
        }
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// The security code that a SOAP fault's message starts with, as in "451 Unknown client" (the
    /// server may put the name of its exception before it); 0 for any other failure.
    /// </summary>
    public static SecurityCode GetSecurityCode(Exception e)
    {
      SoapException soapException = e as SoapException;
      if (soapException == null || soapException.Message == null)
      {
        return 0;
      }

      string message = soapException.Message.Split('\n')[0];
      int typeEnd = message.LastIndexOf("Exception: ");
      if (typeEnd >= 0)
      {
        message = message.Substring(typeEnd + "Exception: ".Length);
      }
      string[] words = message.Trim().Split(' ');
      int code;
      if (int.TryParse(words[0], out code) && Enum.IsDefined(typeof(SecurityCode), code))
      {
        return (SecurityCode)code;
      }

      return 0;
    }

    /// <summary>
    /// The SHA-1 hash of the parameters of a call, serialized as XML.
    /// </summary>
    public byte[] CreateParametersHash(object[] parameters)
    {
      // One serializer for each set of extra types.
      if (parametersSerializer == null)
      {
        parametersSerializer = new XmlSerializer(typeof(object[]), ExtraSerializedTypes);
      }
      StringWriter writer = new StringWriter();
      parametersSerializer.Serialize(writer, parameters);
      // XML hands a reader every line break as LF, so the hash takes them in that one form.
      string xml = writer.ToString().Replace("\r\n", "\n").Replace('\r', '\n');
      return AsymmetricEncryption.CreateHash(Encoding.UTF8.GetBytes(xml));
    }

    public byte[] PollCreateParametersHash(object[] parameters)
    {
      return CreateParametersHash(parameters);
    }

    public byte[] UploadLogCreateParametersHash(object[] parameters)
    {
      return CreateParametersHash(parameters);
    }

    /// <summary>
    /// Reads a DataSet, written as XML with its schema, from bytes encrypted with the session key.
    /// </summary>
    public DataSet DecryptDataSet(byte[] encryptedData)
    {
      DataSet dataSet = new DataSet();
      dataSet.ReadXml(new MemoryStream(symmetricEncryption.Decrypt(encryptedData)), XmlReadMode.ReadSchema);
      return dataSet;
    }

    #endregion

    #region Protected

    protected XmlNode GetNodeFromString(string xml)
    {
      XmlDocument document = new XmlDocument();
      document.XmlResolver = null;
      document.LoadXml(xml);
      return document.DocumentElement;
    }

    /// <summary>
    /// A new call authorization: the SHA-1 hash of a fresh unique value.
    /// </summary>
    protected void CreateCallAuthorization(AuthorizationHeader authorizationInfo)
    {
      authorizationInfo.CallAuthorization = AsymmetricEncryption.CreateHash(Guid.NewGuid().ToByteArray());
    }

    protected void ThrowSecurityException(string message)
    {
      throw new SecurityException(message);
    }

    #endregion
  }
}
