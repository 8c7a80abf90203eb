using System;
using System.Security.Cryptography;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	/// <summary>
	/// Factory for CryptoTransformationProviders
	/// </summary>
	public class CryptoTransformationProviderFactory
	{
		/// <summary>
		/// Value for TripleDES encryption
		/// </summary>
		public const string MethodTripleDES = "TripleDES";

		/// <summary>
		/// Value for AES encryption
		/// </summary>
		public const string MethodAES = "AES";

		private class TripleDESTransformationProvider : CryptoTransformationProvider
		{
			internal TripleDESTransformationProvider(byte[] initData)
			{
				//The first 8 bytes are used for the initialization vector, 
				//the other bytes (24) are used for the key
				byte[] iv = new byte[8];
				Array.Copy(initData, iv, 8);
				byte[] key = new byte[initData.Length - 8];
				Array.Copy(initData, 8, key, 0, key.Length);

				Init(key, iv);
			}

			private void Init(byte[] key, byte[] iv)
			{
				Key = key;
				IV = iv;
				EncryptionLock = new object();
				DecryptionLock = new object();

				TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();
				provider.Mode = CipherMode.CBC;
				provider.Padding = PaddingMode.PKCS7;
				Encryptor = () => provider.CreateEncryptor(key, iv);

				provider = new TripleDESCryptoServiceProvider();
				provider.Mode = CipherMode.CBC;
				provider.Padding = PaddingMode.PKCS7;
				Decryptor = () => provider.CreateDecryptor(key, iv);
			}
		}

		private class AesTransformationProvider : CryptoTransformationProvider
		{
			public static int IvLength = 16;
			public static int KeyLength = 16;

			internal AesTransformationProvider(byte[] initData)
			{
				//The first 16 bytes are used for the initialization vector, 
				//the other bytes (16) are used for the key
				byte[] iv = new byte[IvLength];
				Array.Copy(initData, iv, IvLength);
				byte[] key = new byte[KeyLength];
				Array.Copy(initData, IvLength, key, 0, key.Length);

				Init(key, iv);
			}

			private void Init(byte[] key, byte[] iv)
			{
				Key = key;
				IV = iv;
				EncryptionLock = new object();
				DecryptionLock = new object();

				var provider = new AesCryptoServiceProvider();
				provider.Mode = CipherMode.CBC;
				provider.Padding = PaddingMode.PKCS7;
				provider.IV = IV;
				provider.Key = Key;
				Encryptor = () => provider.CreateEncryptor();

				Decryptor = () => provider.CreateDecryptor();
			}
		}

		/// <summary>
		/// Creates a new CryptoTransformationProvider matching the specified encryption method name
		/// </summary>
		/// <param name="method">The encryption method</param>
		/// <param name="initializationData">The initialization data</param>
		/// <returns></returns>
		public static CryptoTransformationProvider Create(string method, byte[] initializationData)
		{
			if (string.IsNullOrEmpty(method))
				return null;

			if (string.Equals(method, MethodTripleDES, StringComparison.OrdinalIgnoreCase))
			{
				return new TripleDESTransformationProvider(initializationData);
			}
			if (string.Equals(method, MethodAES, StringComparison.OrdinalIgnoreCase))
				return new AesTransformationProvider(initializationData);
			LoggerFactory.GetLogger(typeof(CryptoTransformationProviderFactory)).Error("Create", "Unknown encryption method: " + method);

			return null;
		}
	}
}
