using System;
using System.IO;
using System.Security.Cryptography;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	/// <summary>
	/// Encapsulation of some encryption method.
	/// </summary>
	public class CryptoTransformationProvider
	{
		/// <summary>
		/// Lock object for encryption related stuff
		/// </summary>
		protected object EncryptionLock;
		/// <summary>
		/// Lock object for encyption related stuff
		/// </summary>
		protected object DecryptionLock;
		/// <summary>
		/// Encryption, a new transform for each message: each message starts from the IV, also where a transform
		/// can't be reused (Mono's chains one message to the last, so they decrypt only in the order they were made).
		/// </summary>
		protected Func<ICryptoTransform> Encryptor;
		/// <summary>
		/// Decryption, a new transform for each message.
		/// </summary>
		protected Func<ICryptoTransform> Decryptor;
		/// <summary>
		/// The initialization data.
		/// </summary>
		protected byte[] IV;
		/// <summary>
		/// The encryption key.
		/// </summary>
		protected byte[] Key;

		// used for debugging purposes if something goes really wrong
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CryptoTransformationProvider));

		/// <summary>
		/// Encrypts the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <returns>The encrypted data.</returns>
		public byte[] Encrypt(byte[] data)
		{
			lock (EncryptionLock)
			{
				MemoryStream encryptedMemoryStream = new MemoryStream(data.Length + 8); //just to be sure
				using (CryptoStream encryptionStream = new CryptoStream(encryptedMemoryStream, Encryptor(), CryptoStreamMode.Write))
				{
					encryptionStream.Write(data, 0, data.Length);
					encryptionStream.FlushFinalBlock();
					encryptedMemoryStream.Flush();
				}
				return encryptedMemoryStream.ToArray();
			}
		}

		/// <summary>
		/// Decrypts the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <returns>The decrypted data, or null if it can't be decrypted.</returns>
		public byte[] Decrypt(byte[] data)
		{
			lock (EncryptionLock)
			{
				MemoryStream decryptedMemoryStream = new MemoryStream(data.Length);
				try
				{
					using (CryptoStream decryptionStream = new CryptoStream(decryptedMemoryStream, Decryptor(), CryptoStreamMode.Write))
					{
						decryptionStream.Write(data, 0, data.Length);
						decryptionStream.FlushFinalBlock();
						decryptionStream.Close();
						decryptedMemoryStream.Flush();
						decryptedMemoryStream.Close();
					}
				}
				catch (Exception e)
				{
					Log.Info("Decrypt", "Exception in decrypt" + e);
					return null;
				}
				return decryptedMemoryStream.ToArray();
			}
		}
	}
}
