/*
 * Holds the AV export service settings for a primary FTP target, an optional secondary FTP target
 * and video export options, and maps them to and from a database row and a flat name/value list.
 * Passwords are stored only as hex text of DES-encrypted, padded UTF-8 bytes in FtpPass and
 * SecondaryFtpPass. The FtpPassPlain and SecondaryFtpPassPlain properties encrypt on set and
 * decrypt on get with the class key. SetAll loads a row after the base class fills the shared
 * fields, GetAll exports values with their column names, and the two Get...FtpConfiguration
 * methods hand decrypted credentials to callers.
 */
using System;
using System.Text;
using SolneDor.BusinessLogic.ErrorHandling;
using SolneDor.Base;
using System.Data;

namespace SolneDor.VersatileApplicationBase
{
    public class AVExportConfiguration : VersatileApplicationConfig
    {
        public bool SuppressPrivacyMasksInAviExportService;
        /// <summary>
        /// DES key used by both plaintext password properties. Values stored in FtpPass and
        /// SecondaryFtpPass can only be turned back into text with this same key.
        /// </summary>
        private byte[] Key = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            
        /// <summary>
        /// Assigning the Plain properties runs the encrypting setters, so FtpPass and
        /// SecondaryFtpPass end up holding the setter's hex output for an empty password rather
        /// than staying null.
        /// </summary>
        public AVExportConfiguration():base()
        {
            Name = "AV Export";
            Tablename = "SolneDorAVExport";
            this.FtpHost = "localhost";
            this.FtpUser = "";
            this.FtpPort = 21;
            this.FtpPassPlain = "";
            this.FtpOverSSL = false;
            this.SecondaryFtpHost = "";
            this.SecondaryFtpUser = "";
            this.SecondaryFtpPort = 21;
            this.SecondaryFtpPassPlain = "";
            this.SecondaryFtpOverSSL = false;
            this.VideoCodec = string.Empty;
        }

        public override void GetAll(ref object[] ob, ref string[] str)
        {
            // Builds two parallel arrays of 24 entries, where ob[i] is a value and str[i] is its
            // column name, so both lists must change together and in the same order. The password
            // entries carry the encrypted hex text, not plaintext.
            ob = new object[24];
            str = new string[24];

            ob[0] = this.ConfigID;
            ob[1] = this.Name;
            ob[2] = this.ServiceID;
            ob[3] = this.ServerIP;
            ob[4] = this.ServerPort;
            ob[5] = this.FtpHost;
            ob[6] = this.FtpUser;
            ob[7] = this.FtpPort;
            ob[8] = this.FtpPass;
            ob[9] = this.FtpOverSSL;
            ob[10] = this.SecondaryFtpHost;
            ob[11] = this.SecondaryFtpUser;
            ob[12] = this.SecondaryFtpPort;
            ob[13] = this.SecondaryFtpPass;
            ob[14] = this.SecondaryFtpOverSSL;
            ob[15] = this.VideoCodec;
            ob[16] = this.IncludeTrackingData;
            ob[17] = this.SuppressPrivacyMasksInAviExportService;
            ob[18] = this.ModulIP;
            ob[19] = this.ModulPort;
            ob[20] = this.Port;
            ob[21] = this.LastChanges;
            ob[22] = this.Force32bit;
            ob[23] = this.RestartMode;

            str[0] = "ConfigID";
            str[1] = "Name";
            str[2] = "ServiceID";
            str[3] = "ServerIP";
            str[4] = "ServerPort";
            str[5] = "FtpHost";
            str[6] = "FtpUser";
            str[7] = "FtpPort";
            str[8] = "FtpPass";
            str[9] = "FtpOverSSL";
            str[10] = "SecondaryFtpHost";
            str[11] = "SecondaryFtpUser";
            str[12] = "SecondaryFtpPort";
            str[13] = "SecondaryFtpPass";
            str[14] = "SecondaryFtpOverSSL";
            str[15] = "VideoCodec";
            str[16] = "IncludeTrackingData";
            str[17] = "SuppressPrivacyMasksInAviExportService";
            str[18] = "ModulIP";
            str[19] = "ModulPort";
            str[20] = "Port";
            str[21] = "LastChanges";
            // These column names differ from the property names: Force32bit is exported as x86 and
            // RestartMode as PeriodicRestart.
            str[22] = "x86";
            str[23] = "PeriodicRestart";
        }

        protected override void SetAll(DataRow row)
        {
            // The base class reads the shared columns first, so the lines below only read the FTP
            // and export columns.
            base.SetAll(row);
            this.FtpHost = row["FtpHost"].ToString();
            this.FtpUser = row["FtpUser"].ToString();
            // A missing or non-numeric port falls back to 21. For example, an empty FtpPort cell
            // fails int.Parse and yields 21.
            try
            {
                this.FtpPort = int.Parse(row["FtpPort"].ToString());
            }
            catch (Exception)
            {
                this.FtpPort = 21;
            }
            this.FtpPass = row["FtpPass"].ToString();
            // Boolean.Parse accepts only True or False in any case. An empty or DBNull cell throws
            // here, and the fields after this line are left unassigned.
            this.FtpOverSSL = Boolean.Parse(row["FtpOverSSL"].ToString());
            this.SecondaryFtpHost = row["SecondaryFtpHost"].ToString();
            this.SecondaryFtpUser = row["SecondaryFtpUser"].ToString();
            try
            {
                this.SecondaryFtpPort = int.Parse(row["SecondaryFtpPort"].ToString());
            }
            catch (Exception)
            {
                this.SecondaryFtpPort = 21;
            }
            this.SecondaryFtpPass = row["SecondaryFtpPass"].ToString();
            this.SecondaryFtpOverSSL = Boolean.Parse(row["SecondaryFtpOverSSL"].ToString());
            this.VideoCodec = row["VideoCodec"].ToString();
            this.IncludeTrackingData = Boolean.Parse(row["IncludeTrackingData"].ToString());
            this.SuppressPrivacyMasksInAviExportService = Boolean.Parse(row["SuppressPrivacyMasksInAviExportService"].ToString());
            // Passwords are left out of these log lines; only hosts, ports, users and flags are
            // written.
            this.Log.Info("SetAll", "  FTP Host: " + this.FtpHost);
            this.Log.Info("SetAll", "  FTP Port: " + this.FtpPort);
            this.Log.Info("SetAll", "  FTP user: " + this.FtpUser);
            this.Log.Info("SetAll", "  FTP over SSL: " + this.FtpOverSSL);
            this.Log.Info("SetAll", "  Secondary FTP Host: " + this.SecondaryFtpHost);
            this.Log.Info("SetAll", "  Secondary FTP Port: " + this.SecondaryFtpPort);
            this.Log.Info("SetAll", "  Secondary FTP user: " + this.SecondaryFtpUser);
            this.Log.Info("SetAll", "  Secondary FTP over SSL: " + this.SecondaryFtpOverSSL);
            this.Log.Info("SetAll", "  Videocodec: " + this.VideoCodec);
            this.Log.Info("SetAll", "  Include tracking data: " + this.IncludeTrackingData);
            this.Log.Info("SetAll", "  Suppress Privacy Masks: " + this.SuppressPrivacyMasksInAviExportService);
        }

        public FtpConfiguration GetPrimaryFtpConfiguration()
        {
            FtpConfiguration primaryFtp = new FtpConfiguration();
            // The primary target is reported as enabled whatever its host value is.
            primaryFtp.Enabled = true;
            primaryFtp.Host = this.FtpHost;
            primaryFtp.Port = this.FtpPort;
            primaryFtp.User = this.FtpUser;
            primaryFtp.Pass = this.FtpPassPlain;
            primaryFtp.FtpOverSSL = this.FtpOverSSL;

            return primaryFtp;
        }

        public FtpConfiguration GetSecondaryFtpConfiguration()
        {
            FtpConfiguration secondaryFtp = new FtpConfiguration();
            // The secondary target counts as enabled only when a host is set, so the default empty
            // host leaves it disabled.
            secondaryFtp.Enabled = !string.IsNullOrEmpty(this.SecondaryFtpHost);
            secondaryFtp.Host = this.SecondaryFtpHost;
            secondaryFtp.Port = this.SecondaryFtpPort;
            secondaryFtp.User = this.SecondaryFtpUser;
            secondaryFtp.Pass = this.SecondaryFtpPassPlain;
            secondaryFtp.FtpOverSSL = this.SecondaryFtpOverSSL;

            return secondaryFtp;
        }

        public string FtpHost { get; set; }
        public int FtpPort { get; set; }
        public bool FtpOverSSL { get; set; }
        public string FtpUser { get; set; }
        /// <summary>
        /// XmlIgnore keeps the decrypted value out of XML serialization, so only the encrypted
        /// FtpPass is written.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string FtpPassPlain
        {
            get
            {
                // Decodes the hex text, decrypts it, strips the padding and reads the result as
                // UTF-8. A decryption exception is swallowed, and the empty byte array is then
                // passed to RemovePadding.
                byte[] FtpPassEncrypted = StringUtils.StringToByteArrayHex( this.FtpPass );
                byte[] FtpPassDecryptedWithPadding = new byte[0];
                try
                {
                    CryptUtils.DecryptDES(this.Key, FtpPassEncrypted, ref FtpPassDecryptedWithPadding);
                }
                catch (Exception) {}
                byte[] FtpPassDecrypted = CryptUtils.RemovePadding(FtpPassDecryptedWithPadding);
                return Encoding.UTF8.GetString(FtpPassDecrypted);
            }
            set
            {
                // Reverses the getter: the UTF-8 bytes go through AddPadding with 16, are
                // DES-encrypted and are stored as hex in FtpPass. If encryption throws, the
                // still-empty array is hex-encoded and stored.
                byte[] FtpPassBytes = Encoding.UTF8.GetBytes(value);
                byte[] FtpPassWithPaddingBytes = CryptUtils.AddPadding(16, FtpPassBytes);
                byte[] FtpPassEncryptedBytes = new byte[0];
                try
                {
                    CryptUtils.EncryptDES(this.Key, FtpPassWithPaddingBytes, ref FtpPassEncryptedBytes);
                }
                catch (Exception) { }
                this.FtpPass = StringUtils.ByteArrayToStringHex(FtpPassEncryptedBytes);
            }
        }
        public string FtpPass { get; set; }

        public string SecondaryFtpHost { get; set; }
        public int SecondaryFtpPort { get; set; }
        public bool SecondaryFtpOverSSL { get; set; }
        public string SecondaryFtpUser { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public string SecondaryFtpPassPlain
        {
            get
            {
                // Unlike the primary getter, an unset secondary password returns an empty string
                // before any hex decoding or decryption.
                if (string.IsNullOrEmpty(SecondaryFtpPass))
                {
                    return string.Empty;
                }
                byte[] FtpPassEncrypted = StringUtils.StringToByteArrayHex(this.SecondaryFtpPass);
                byte[] FtpPassDecryptedWithPadding = new byte[0];
                try
                {
                    CryptUtils.DecryptDES(this.Key, FtpPassEncrypted, ref FtpPassDecryptedWithPadding);
                }
                catch (Exception) { }
                byte[] FtpPassDecrypted = CryptUtils.RemovePadding(FtpPassDecryptedWithPadding);
                return Encoding.UTF8.GetString(FtpPassDecrypted);
            }
            set
            {
                // Follows the same pad, encrypt and hex steps as the primary setter, but the
                // result goes to SecondaryFtpPass.
                byte[] FtpPassBytes = Encoding.UTF8.GetBytes(value);
                byte[] FtpPassWithPaddingBytes = CryptUtils.AddPadding(16, FtpPassBytes);
                byte[] FtpPassEncryptedBytes = new byte[0];
                try
                {
                    CryptUtils.EncryptDES(this.Key, FtpPassWithPaddingBytes, ref FtpPassEncryptedBytes);
                }
                catch (Exception) { }
                this.SecondaryFtpPass = StringUtils.ByteArrayToStringHex(FtpPassEncryptedBytes);
            }
        }
        public string SecondaryFtpPass { get; set; }

        public string VideoCodec { get; set; }

        public bool IncludeTrackingData { get; set; }
    }
}
