namespace Privifen.Library.Security.WebService
{
  using System.Web.Services.Protocols;

  /// <summary>
  /// SOAP header with the client's signature of a call's parameters.
  /// </summary>
  public class ParametersSignatureHeader : SoapHeader
  {
    public byte[] Signature;
  }
}
