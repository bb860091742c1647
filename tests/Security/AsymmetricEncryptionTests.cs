using System.Security.Cryptography;
using System.Text;
using Privifen.Library.Security;
using Xunit;

namespace Privifen.Tests.Security
{
	public class AsymmetricEncryptionTests
	{
		[Fact]
		public void KeySizeComesFromTheSetting()
		{
			// tests/App.config sets AsymmetricCryptographyKeySize to 1024; without it the size is 2048.
			Assert.Equal(1024, AsymmetricCryptography.RSAKeySize);
		}

		[Fact]
		public void EncryptsAndDecryptsWithKeyParameters()
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
			{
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
				Assert.Equal(AsymmetricEncryption.CreateHash(Encoding.Unicode.GetBytes("signed text")), hash);
				Assert.Equal(20, hash.Length);

				string fromXml = AsymmetricEncryption.SignToString(rsa.ToXmlString(true), hash);
				string fromParameters = AsymmetricEncryption.SignToString(rsa.ExportParameters(true), hash);
				string publicXml = rsa.ToXmlString(false);
				Assert.True(AsymmetricEncryption.VerifySignature(publicXml, hash, fromXml));
				Assert.True(AsymmetricEncryption.VerifySignature(rsa.ExportParameters(false), hash, fromParameters));
				byte[] changed = AsymmetricEncryption.CreateHash("signed text!");
				Assert.False(AsymmetricEncryption.VerifySignature(publicXml, changed, fromXml));
				Assert.False(AsymmetricEncryption.VerifySignature(rsa.ExportParameters(false), changed, AsymmetricEncryption.Sign(rsa, hash)));
			}
		}
	}
}
