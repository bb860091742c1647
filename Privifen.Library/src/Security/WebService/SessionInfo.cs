namespace Privifen.Library.Security.WebService
{
  /// <summary>
  /// The symmetric key and IV of a web-service session. The server sends them encrypted to the
  /// client's public key; the client keeps them decrypted.
  /// </summary>
  public class SessionInfo
  {
    public byte[] SymmetricKey;
    public byte[] SymmetricIV;
  }
}
