/*
 * Encrypts and decrypts whole byte arrays with one Rijndael instance whose key and IV SetKeyInfo
 * sets. Each call runs the data through a new transform and CryptoStream into memory, and Dispose
 * clears the algorithm.
 */
namespace Privifen.Library.Security
{
  using System;
  using System.IO;
  using System.Security.Cryptography;

  /// <summary>
  /// Rijndael encryption with the key and IV of a session.
  /// </summary>
  public sealed class SymmetricEncryption : IDisposable
  {
    RijndaelManaged algorithm = new RijndaelManaged();

    public void SetKeyInfo(byte[] key, byte[] iv)
    {
      algorithm.Key = key;
      algorithm.IV = iv;
    }

    public byte[] Encrypt(byte[] data)
    {
      return Transform(algorithm.CreateEncryptor(), data);
    }

    public byte[] Decrypt(byte[] data)
    {
      return Transform(algorithm.CreateDecryptor(), data);
    }

    public void Dispose()
    {
      algorithm.Clear();
    }

    static byte[] Transform(ICryptoTransform transform, byte[] data)
    {
      using (transform)
      {
        MemoryStream output = new MemoryStream();
        using (CryptoStream stream = new CryptoStream(output, transform, CryptoStreamMode.Write))
        {
          stream.Write(data, 0, data.Length);
        }
        // The CryptoStream is disposed first so its final padded block is written; ToArray still
        // works on the closed MemoryStream.
        return output.ToArray();
      }
    }
  }
}
