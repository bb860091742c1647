namespace Privifen.Library.Security.WebService
{
  using System;
  using System.Web.Services.Protocols;

  /// <summary>
  /// SOAP header that names the calling client.
  /// </summary>
  public class ClientIdentificationHeader : SoapHeader
  {
    public Guid ClientId;
  }
}
