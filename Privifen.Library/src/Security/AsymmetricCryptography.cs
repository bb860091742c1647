namespace Privifen.Library.Security
{
  using System;
  using System.Configuration;

  /// <summary>
  /// Central class for setting up keys and algorithms for asymmetic cryptography.
  /// </summary>
  public sealed class AsymmetricCryptography
  {
    #region Declarations

    const int defaultKeySize = 2048;

    #endregion

    #region Constructors

    private AsymmetricCryptography()
    {
    }

    #endregion

    #region Public

    // can be overriden at a site level if need to configure this between client
    // and server

    public static int RSAKeySize
    {
      get
      {
        // A missing setting falls back to 2048; a non-numeric value throws FormatException rather
        // than using the default.
        string setting = ConfigurationSettings.AppSettings["AsymmetricCryptographyKeySize"];
        if (setting == null)
        {
          return defaultKeySize;
        }
        return Convert.ToInt32(setting); // returns more specific messages if fail to do this
      }
    }

    #endregion
  }
}
