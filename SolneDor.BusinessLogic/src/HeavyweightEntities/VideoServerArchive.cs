using System;
using System.Collections;
using System.Xml.Serialization;
using SolneDor.Base;

using SolneDor.Base.Cryptography;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable()]
    public class VideoServerArchive
    {
        public bool IsArchive = false;

        public bool IsStandardRecordingRetentionActive { get; set; }

        public bool IsAlarmRecordingRetentionActive { get; set; }

        public long StandardRecordingRetentionTime { get; set; } = 604800000;

        public long AlarmRecordingRetentionTime { get; set; } = 604800000;

        /// <summary>
        /// This path can contain a path with drive letter.
        /// This case is for servers with archiving installed.
        /// 
        /// But this path can also have the name of a multimedia database inside.
        /// This case is for coreservice archiving.
        /// </summary>
        public string Path = "";

        ///<summary>
        /// Here is an ID saved which points to the multimedia database for
        /// coreservice archiving.
        ///</summary>
        public long MultiMediaDBID = 0;

        readonly byte[] _desKeyBytes = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
        readonly byte[] _desIvBytes = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

        readonly byte[] _aesKeyBytes = new byte[] {
        0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0,
        0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0 };

        [XmlElement(typeof(System.String))]
        public ArrayList Password = new ArrayList();

        [XmlElement(typeof(System.String))]
        public ArrayList AesPassword = new ArrayList();

        public bool IsConvertedCamera = false;

        /// <summary>
        /// Gets a list of all passwords.
        /// Returns the passwords which stored in 'Password' formated as upper case hex-strings and
        /// the passwords stored in 'AesPassword' converted to normal strings.
        /// </summary>
        /// <returns></returns>
        public ArrayList GetPasswords()
        {
            ArrayList resultPasswords = new ArrayList();
            foreach (string hexPassword in Password)
            {
                byte[] hexPasswordBytes = StringUtils.StringToByteArrayHex(hexPassword);
                byte[] convertedPasswordbytes;
                CryptUtils.DecryptDES(_desKeyBytes, _desIvBytes, hexPasswordBytes, out convertedPasswordbytes);
                string convertedPassword = StringUtils.ByteArrayToStringHex(convertedPasswordbytes);
                resultPasswords.Add(convertedPassword.ToUpper());
            }

            foreach (string hexPassword in AesPassword)
            {
                byte[] hexPasswordBytes = StringUtils.StringToByteArrayHex(hexPassword);
                AesDecryption aesDecryption = new AesDecryption(_aesKeyBytes);
                byte[] decryptedPasswordBytes = aesDecryption.DecryptWithPrependedIv(hexPasswordBytes);
                string password = StringUtils.ByteArrayToStringUTF8(decryptedPasswordBytes);
                resultPasswords.Add(password);
            }
            return resultPasswords;
        }

        /// <summary>
        /// Stores given passwords in the serializable lists.
        /// Passwords are encrypted.
        /// </summary>
        /// <param name="passwords"></param>
        public void PutPasswords(ArrayList passwords)
        {
            foreach (string password in passwords)
            {
                if (!AesPassword.Contains(password))
                {
                    AesEncryption aesEncryption = new AesEncryption(_aesKeyBytes);
                    byte[] passwordBytes = aesEncryption.Encrypt(StringUtils.StringToByteArrayUTF8(password));
                    AesPassword.Add(StringUtils.ByteArrayToStringHex(passwordBytes));
                }
            }
        }
    }
}
