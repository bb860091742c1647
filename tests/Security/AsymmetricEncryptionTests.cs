/*
 * Tests the configured RSA key size of AsymmetricCryptography and the encrypt, decrypt, hash, sign
 * and verify helpers of AsymmetricEncryption. Each key size is read in a new application domain
 * created with one configuration file, so every reading sees only that file's settings and its own
 * copy of any static state.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Privifen.Library.Security;
using Xunit;

namespace Privifen.Tests.Security
{
	public class AsymmetricEncryptionTests
	{
		private static void ReadKeySize()
		{
			// Runs inside the other domain; SetData carries the value back, because the callback
			// delegate cannot return it.
			AppDomain.CurrentDomain.SetData("size", AsymmetricCryptography.RSAKeySize);
		}

		/// <summary>The key size that a fresh application domain with this configuration file reads.</summary>
		private static int KeySizeWith(string configurationFile)
		{
			// ApplicationBase is the test folder, so the library assembly loads in the new domain.
			AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configurationFile };
			AppDomain domain = AppDomain.CreateDomain("key size", null, setup);
			try
			{
				domain.DoCallBack(ReadKeySize);
				return (int)domain.GetData("size");
			}
			finally
			{
				// Unloading in finally removes the domain even when the callback throws.
				AppDomain.Unload(domain);
			}
		}

		[Fact]
		public void KeySizeComesFromTheSetting()
		{
			using (TempFolder folder = new TempFolder())
			{
				Assert.Equal(1536, KeySizeWith(folder.File("with.config",
					"<configuration><appSettings><add key=\"AsymmetricCryptographyKeySize\" value=\"1536\" /></appSettings></configuration>")));
				// With no AsymmetricCryptographyKeySize setting, the size falls back to 2048.
				Assert.Equal(2048, KeySizeWith(folder.File("without.config", "<configuration />")));
			}
		}

		[Fact]
		public void EncryptsAndDecryptsWithKeyParameters()
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
			{
				// Encrypt needs only the public parameters, while Decrypt needs the private ones.
				string cipher = AsymmetricEncryption.Encrypt(rsa.ExportParameters(false), "secret text");
				Assert.NotEqual("secret text", cipher);
				Assert.Equal("secret text", AsymmetricEncryption.Decrypt(rsa.ExportParameters(true), cipher));
			}
		}

		[Fact]
		public void SignaturesVerifyOnlyForTheSignedText()
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
			{
				byte[] hash = AsymmetricEncryption.CreateHash("signed text");
				// The string overload hashes the text's UTF-16 bytes, and the 20-byte length
				// matches SHA-1.
				Assert.Equal(AsymmetricEncryption.CreateHash(Encoding.Unicode.GetBytes("signed text")), hash);
				Assert.Equal(20, hash.Length);

				string fromXml = AsymmetricEncryption.SignToString(rsa.ToXmlString(true), hash);
				string fromParameters = AsymmetricEncryption.SignToString(rsa.ExportParameters(true), hash);
				string publicXml = rsa.ToXmlString(false);
				Assert.True(AsymmetricEncryption.VerifySignature(publicXml, hash, fromXml));
				Assert.True(AsymmetricEncryption.VerifySignature(rsa.ExportParameters(false), hash, fromParameters));
				byte[] changed = AsymmetricEncryption.CreateHash("signed text!");
				Assert.False(AsymmetricEncryption.VerifySignature(publicXml, changed, fromXml));
				// Keys given as XML and as RSAParameters are both checked; a changed hash fails
				// verification under either form, including with a signature from the Sign
				// overload that takes the RSA object.
				Assert.False(AsymmetricEncryption.VerifySignature(rsa.ExportParameters(false), changed, AsymmetricEncryption.Sign(rsa, hash)));
			}
		}
	}
}
