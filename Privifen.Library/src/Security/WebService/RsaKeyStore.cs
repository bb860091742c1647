namespace Privifen.Library.Security.WebService
{
  using System.Security.Cryptography;

  /// <summary>
  /// RSA keys kept in the machine's key containers, one container a name.
  /// </summary>
  public sealed class RsaKeyStore
  {
    private RsaKeyStore()
    {
    }

    public static bool IsKeyStored(string containerName)
    {
      try
      {
        using (new RSACryptoServiceProvider(GetParameters(containerName, CspProviderFlags.UseExistingKey)))
        {
          return true;
        }
      }
      catch (CryptographicException)
      {
        return false;
      }
    }

    public static void SaveKeyInfo(string containerName, string keyInfo)
    {
      using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(GetParameters(containerName, CspProviderFlags.NoFlags)))
      {
        provider.FromXmlString(keyInfo);
        // Set after the import, so that the container keeps the imported key under Mono too.
        provider.PersistKeyInCsp = true;
      }
    }

    /// <summary>
    /// The key kept under the name, with its private part where it has one; null when none is kept.
    /// </summary>
    public static string LoadKeyInfo(string containerName)
    {
      try
      {
        using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(GetParameters(containerName, CspProviderFlags.UseExistingKey)))
        {
          return provider.ToXmlString(!provider.PublicOnly);
        }
      }
      catch (CryptographicException)
      {
        return null;
      }
    }

    /// <summary>
    /// The key kept under the name; a new key pair of the configured size is made and kept when
    /// none is and create is set.
    /// </summary>
    public static string LoadKeyInfo(string containerName, bool includePrivateParameters, bool create)
    {
      if (!create && !IsKeyStored(containerName))
      {
        return null;
      }

      using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(AsymmetricCryptography.RSAKeySize, GetParameters(containerName, CspProviderFlags.NoFlags)))
      {
        provider.PersistKeyInCsp = true;
        return provider.ToXmlString(includePrivateParameters);
      }
    }

    static CspParameters GetParameters(string containerName, CspProviderFlags flags)
    {
      CspParameters parameters = new CspParameters();
      parameters.KeyContainerName = containerName;
      parameters.Flags = flags | CspProviderFlags.UseMachineKeyStore;
      return parameters;
    }
  }
}
