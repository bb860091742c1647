namespace Privifen.Library.Security
{
  using System;
  using System.Security.Cryptography;
  using System.Text;

  using Privifen.Library.Tools;

  /// <summary>
  /// Utility class for creating encryption and decryption.
  /// </summary>
  public sealed class AsymmetricEncryption
  {
    #region Declarations

    #endregion

    #region Constructors

    private AsymmetricEncryption()
    {
    }

    #endregion

    #region Public Encryption Methods

    /// <summary>
    /// Encrypts a string of text using the passed key parameters
    /// </summary>
    /// <param name="keyInfo">Key parameters for encryption</param>
    /// <param name="plaintext">Text to be encrypted</param>
    /// <returns>Encrypted Text</returns>
    public static string Encrypt(RSAParameters keyInfo, string plaintext)
    {
      using (new PerformanceTimer("Encrypt"))
      {
        using (RSACryptoServiceProvider provider = (new RSACryptoServiceProvider(AsymmetricCryptography.RSAKeySize)))
        {
          provider.ImportParameters(keyInfo); // import the passed key into the cryptoservice

          // UTF-16 takes two bytes per character; with a 2048-bit key and PKCS#1 v1.5 padding (11
          // bytes), at most 245 bytes fit, i.e. 122 characters, and longer text throws.
          byte[] plainBytes = Encoding.Unicode.GetBytes(plaintext); //turns the passed string into a byte array encoded in Unicode

          byte[] cipherBytes = provider.Encrypt(plainBytes, false); // Converts the Byte Array into a crypto block (PKCS#1 v1.5 padding)

          return Convert.ToBase64String(cipherBytes);// return a base64 encoded crypto string for sending/storing
        }
      }
    }

    /// <summary>
    /// Decrypts a block of encrypted text using the passed public/private key pair
    /// </summary>
    /// <param name="keyInfo">Key pair parameters</param>
    /// <param name="cipherText">Encrypted Text that needs decrypting</param>
    /// <returns>Decrypted Text</returns>
    public static string Decrypt(RSAParameters keyInfo, string cipherText)
    {
      using (new PerformanceTimer("Decrypt"))
      {
        using (RSACryptoServiceProvider provider = (new RSACryptoServiceProvider(AsymmetricCryptography.RSAKeySize)))
        {
          provider.ImportParameters(keyInfo); // import the passed key into the cryptoservice

          byte[] cipherBytes = Convert.FromBase64String(cipherText); // Convert the passed cipher Text (base 64) into a byte crypto block

          byte[] plainBytes = provider.Decrypt(cipherBytes, false); // Decrypt the crypto block (PKCS#1 v1.5 padding)

          // Must decode as Unicode to match the encoding used by Encrypt.
          return Encoding.Unicode.GetString(plainBytes); // Convert into a readable block of text (Unicode)
        }
      }
    }

    #endregion

    #region Public Signature Methods

    public static byte[] CreateHash(string data)
    {
      // The hash is over UTF-16 bytes, so it matches only hashes computed with the same encoding.
      return CreateHash(Encoding.Unicode.GetBytes(data));
    }

    public static byte[] CreateHash(byte[] data)
    {
      using (new PerformanceTimer("CreateHash"))
      {
        using (SHA1Managed hashAlgorithm = (new SHA1Managed()))
        {
          return hashAlgorithm.ComputeHash(data);
        }
      }
    }

    public static string SignToString(string keyInfo, byte[] hash)
    {
      return Convert.ToBase64String(Sign(keyInfo, hash));
    }

    public static string SignToString(RSAParameters keyInfo, byte[] hash)
    {
      return Convert.ToBase64String(Sign(keyInfo, hash));
    }

    public static byte[] Sign(RSAParameters keyInfo, byte[] hash)
    {
      using (new PerformanceTimer("Sign"))
      {
        using (RSACryptoServiceProvider provider = (new RSACryptoServiceProvider(AsymmetricCryptography.RSAKeySize)))
        {
          provider.ImportParameters(keyInfo);
          return Sign(provider, hash);
        }
      }
    }

    public static byte[] Sign(string keyInfo, byte[] hash)
    {
      using (new PerformanceTimer("Sign"))
      {
        // No size is passed here; the imported XML key decides the key size.
        using (RSACryptoServiceProvider provider = (new RSACryptoServiceProvider()))
        {
          provider.FromXmlString(keyInfo);
          return Sign(provider, hash);
        }
      }
    }

    /// <summary>
    /// hash must be a 20-byte SHA-1 value, as SetHashAlgorithm("SHA1") declares.
    /// </summary>
    public static byte[] Sign(RSACryptoServiceProvider provider, byte[] hash)
    {
      RSAPKCS1SignatureFormatter signatureFormatter = new RSAPKCS1SignatureFormatter(provider);
      signatureFormatter.SetHashAlgorithm("SHA1");
      return signatureFormatter.CreateSignature(hash);
    }

    // key info is whole blob
    public static bool VerifySignature(RSAParameters keyInfo, byte[] hash, string signature)
    {
      // Invalid Base64 throws FormatException instead of returning false.
      return VerifySignature(keyInfo, hash, Convert.FromBase64String(signature));
    }

    /// <summary>
    /// Verifies the signature of hashed data using the passed key
    /// </summary>
    /// <param name="keyInfo">Key in XML format</param>
    /// <param name="hash">The hash from the data that was signed</param>
    /// <param name="signature">The signed hash (Base64)</param>
    /// <returns>True or False based on whether the signature is valid</returns>
    public static bool VerifySignature(string keyInfo, byte[] hash, string signature)
    {
      //Create Service Provider
      using (RSACryptoServiceProvider provider = (new RSACryptoServiceProvider(AsymmetricCryptography.RSAKeySize)))
      {
        //Transfer the key to the crypo service
        provider.FromXmlString(keyInfo);

        //Attempt to Verify the string using the Base64 signature (Converted to bytes) and the byte hash
        return VerifySignature(provider, hash, Convert.FromBase64String(signature));
      }
    }

    public static bool VerifySignature(RSAParameters keyInfo, byte[] hash, byte[] signature)
    {
      using (new PerformanceTimer("VerifySignature with key"))
      {
        using (RSACryptoServiceProvider provider = (new RSACryptoServiceProvider(AsymmetricCryptography.RSAKeySize)))
        {
          provider.ImportParameters(keyInfo);
          return VerifySignature(provider, hash, signature);
        }
      }
    }

    /// <summary>
    /// The deformatter accepts only RSA keys, so a non-RSA provider is rejected.
    /// </summary>
    public static bool VerifySignature(AsymmetricAlgorithm provider, byte[] hash, byte[] signature)
    {
      using (new PerformanceTimer("VerifySignature with provider"))
      {
        RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter(provider);
        deformatter.SetHashAlgorithm("SHA1");

        return deformatter.VerifySignature(hash, signature);
      }
    }

    #endregion
  }
}
