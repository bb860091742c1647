namespace Privifen.Library.Security.WebService
{
  using System.Web.Services.Protocols;

  /// <summary>
  /// SOAP header of a session call: the call authorization (a SHA-1 hash) and its signature.
  /// </summary>
  public class AuthorizationHeader : SoapHeader
  {
    public string SessionName;
    public byte[] CallAuthorization;
    public byte[] Signature;
  }
}
