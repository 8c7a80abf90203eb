/*
 * Describes an image export as XML-serializable data, and checks a password before reading images
 * from the export file. Hash and EncryptedHash are skipped by XML serialization, so they must be
 * filled in separately. SetPass keeps the password only when it decrypts EncryptedHash back to
 * Hash. GetImage then uses that stored password.
 */
namespace SolneDor.DataAccess.ImageExport
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Xml.Serialization;

    [System.Serializable]
    public class ExportData
    {
        public const int TimeModeRelative = 0;
        public const int TimeModeAbsolute = 1;

        public int Version;
        public string Name;
        public int TimeMode;
        [XmlIgnore] public byte[] EncryptedHash;
        [XmlIgnore] public byte[] Hash;
        [XmlIgnore] public string Filename;
        public List<ImageMetaData> ImageMetaData = new List<ImageMetaData>();
        public List<TextMetaData> TextMetaData = new List<TextMetaData>();

        private string _pass;

        /// <summary>
        /// Returns false and stores nothing when decryption throws, or when the result differs from
        /// Hash in length or in any byte. The password is kept only on a full match.
        /// </summary>
        public bool SetPass(string pass)
        {
            byte[] calculatedHash;
            try
            {
                calculatedHash = Cryptography.Decrypt(EncryptedHash, pass);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return false;
            }
            if (calculatedHash.Length != Hash.Length)
            {
                return false;
            }

            for (int i = 0; i < calculatedHash.Length; i++)
            {
                if (calculatedHash[i] != Hash[i])
                {
                    return false;
                }
            }

            _pass = pass;
            return true;
        }

        /// <summary>
        /// Reads Length bytes starting at the entry's Offset in Filename and decrypts them with the
        /// password stored by SetPass. That call must therefore have succeeded before this one.
        /// </summary>
        public Image GetImage(int i)
        {
            Image image;
            var imgMeta = ImageMetaData[i];
            using (var fs = File.OpenRead(Filename))
            {
                fs.Seek(imgMeta.Offset, SeekOrigin.Begin);
                var buf = new byte[imgMeta.Length];
                fs.Read(buf, 0, buf.Length);

                fs.Close();
                image = Image.FromStream(new MemoryStream(Cryptography.Decrypt(buf, _pass)));
            }

            return image;
        }
    }
}
