/*
 * Keeps a password AES-128 encrypted and Base64 encoded under the XML element Password, while the
 * Password property encrypts on set and decrypts on get with one built-in key.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace SolneDor.Base.Configuration
{
	public class NetworkPassword : INetworkPassword
	{
		[XmlElement("Password")]
		public string EncryptedPassword { get; set; }

		[XmlIgnore]
        public string Password
        {
            get
            {
				// Base64 decoding sits outside the try, so a null or malformed stored value throws
				// here, while a failed decryption returns an empty string.
				byte[] ePw = Convert.FromBase64String(EncryptedPassword);
				byte[] pw = new byte[0];
				try
				{
					CryptUtils.DecryptAES128(_key, ePw, out pw);
				}
				catch (Exception)
				{
				}
				return Encoding.UTF8.GetString(pw);
            }
            set
			{
				byte[] pw = Encoding.UTF8.GetBytes(value);
				byte[] ePw = new byte[0];
				try
				{
					CryptUtils.EncryptAES128(_key, pw, out ePw);
				}
				catch (Exception)
				{
				}
				EncryptedPassword = Convert.ToBase64String(ePw);
            }
        }

		public NetworkPassword() : base()
		{
			Password = "NETWORK_PASSWORD_PLACEHOLDER";
		}

		private readonly byte[] _key =
			{
			              	0x00, 0x00, 0x00, 0x00,
			              	0x00, 0x00, 0x00, 0x00,
			              	0x00, 0x00, 0x00, 0x00,
			              	0x00, 0x00, 0x00, 0x00
			              };
	}
}
