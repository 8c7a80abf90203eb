/*
 * Keeps a network password stored as Base64 text of its AES-128 encrypted bytes. It is persisted
 * to keystore.xml in the configuration directory through ConfigurationUtils. The static
 * constructor creates the shared Conf instance and sets the file path before Load or Store can
 * run. PasswordPlain converts between plain text and Password, and swallows encryption or
 * decryption failures, so a failure yields an empty string.
 */
using System;
using System.Text;
using SolneDor.Base.Configuration;
using System.IO;
using System.Xml.Serialization;

namespace SolneDor.Base
{
	public class NetworkPassword
	{
		private static ConfigurationUtils<NetworkPassword> Utils;
		static NetworkPassword()
		{
			Conf = new NetworkPassword();
			Utils = new ConfigurationUtils<NetworkPassword>();
			Utils.ShortFormat = false;
            FileInfo fi = new FileInfo(Path.Combine(EnvironmentUtils.GetConfigurationDirectory(), "keystore.xml"));
            Utils.FileName = fi.FullName;
		}

		private byte[] Key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

		[XmlIgnore]
		public string PasswordPlain
		{
			get
			{
				// Base64 decoding sits outside the try, so a null or malformed Password throws
				// from this getter.
				byte[] encryptedPassword = Convert.FromBase64String(Password);
				byte[] decryptedPassword = new byte[0];
				try
				{
					CryptUtils.DecryptAES128(Key, encryptedPassword, out decryptedPassword);
				} catch (Exception)
				{
				}
				return Encoding.UTF8.GetString(decryptedPassword);
			}
			set
			{
				byte[] plainPassword = Encoding.UTF8.GetBytes(value);
				byte[] encryptedPassword = new byte[0];
				try
				{
					CryptUtils.EncryptAES128(Key, plainPassword, out encryptedPassword);
				} catch (Exception)
				{
				}
				Password = Convert.ToBase64String(encryptedPassword);
			}
		}

		public string Password { get; set; }

		public static NetworkPassword Conf;



		public NetworkPassword()
		{
			// Every new instance starts with an encrypted default, so Password is set before any
			// file is loaded.
			PasswordPlain = "DEFAULT_NETWORK_PASSWORD_PLACEHOLDER";
		}

		public static NetworkPassword Load()
		{
			return Utils.LoadFromFile();
		}

		public bool Store()
		{
			return Utils.StoreToFile(this);
		}

	}
}
