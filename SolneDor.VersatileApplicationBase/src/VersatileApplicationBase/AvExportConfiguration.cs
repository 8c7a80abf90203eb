/*
 * Holds the configuration for a primary and an optional secondary FTP target, plus video,
 * tracking, audio and privacy options, on top of the shared application config. Passwords are
 * stored in FtpPass and SecondaryFtpPass as hex text of padded UTF-8 bytes encrypted with Key. The
 * PassPlain properties encrypt on set and decrypt on get, so even the constructor's defaults go
 * through that path. GetAll hands the values and their column names out as two parallel arrays.
 * SetAll reads them back from a data row after the base class has read its own columns, and the
 * Get...FtpConfiguration methods turn the stored settings into FtpConfiguration snapshots with
 * plain-text passwords.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using SolneDor.Base;
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase
{
    public class AvExportConfiguration : VersatileApplicationConfig
    {
        /// <summary>
        /// Eight-byte key used both by the setters to encrypt and by the getters to decrypt, so a
        /// stored password can only be turned back into text with this same key.
        /// </summary>
        private byte[] Key = new byte[8] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF };


        /// <summary>
        /// Assigning the plain password properties runs their setters, so FtpPass and
        /// SecondaryFtpPass start as the hex text the setter produces from an empty string, not as
        /// null. The secondary host stays empty, which leaves the secondary target disabled in
        /// GetSecondaryFtpConfiguration.
        /// </summary>
        public AvExportConfiguration(IFileSystem fileSystem) : base(fileSystem)
        {
            Name = "AV Export";
            Tablename = "SolneDorAVExport";
            FtpHost = "localhost";
            FtpUser = "";
            FtpPort = 21;
            FtpPassPlain = "";
            FtpOverSSL = false; //ftp not ssl
            SecondaryFtpHost = "";
            SecondaryFtpUser = "";
            SecondaryFtpPort = 21;
            SecondaryFtpPassPlain = "";
            SecondaryFtpOverSSL = false; //ftp not ssl
            VideoCodec = string.Empty;
        }

        /// <summary>
        /// Fills two parallel arrays, values in ob and column names in str, where each index pairs
        /// a value with its column. Both hold 26 entries and must stay aligned when a setting is
        /// added. The passwords go out in their encrypted hex form, and Force32Bit and RestartMode
        /// appear under the columns "x86" and "PeriodicRestart".
        /// </summary>
        public override void GetAll(ref object[] ob, ref string[] str)
        {
            ob = new object[]{
                    ConfigID,
					Name,
					ServiceID,
					ServerIP,
					ServerPort,
					FtpHost,
					FtpUser,
                    FtpPort,
					FtpPass,
					FtpOverSSL,
					SecondaryFtpHost,
					SecondaryFtpUser,
					SecondaryFtpPort,
					SecondaryFtpPass,
					SecondaryFtpOverSSL,
					VideoCodec,
					IncludeTrackingData,
                    SuppressPrivacyMasksInAviExportService,
					ModulIP,
					ModulPort,
                    Port,
                    LastChanges,
					Force32Bit,
					RestartMode,
				    IncludeAudio,
                    UseActiveFtp
            };
            str = new string[] {
                    "ConfigID",
                    "Name",
                    "ServiceID",
                    "ServerIP",
					"ServerPort",
					"FtpHost",
					"FtpUser",
					"FtpPort",
					"FtpPass",
					"FtpOverSSL",
					"SecondaryFtpHost",
					"SecondaryFtpUser",
					"SecondaryFtpPort",
					"SecondaryFtpPass",
					"SecondaryFtpOverSSL",
					"VideoCodec",
					"IncludeTrackingData",
                    "SuppressPrivacyMasksInAviExportService",
					"ModulIP",
                    "ModulPort",
                    "Port",
                    "LastChanges",
                    "x86",
				    "PeriodicRestart",
				    "IncludeAudio",
                    "UseActiveFtp"
            };
        }


        /// <summary>
        /// Reads the FTP, video and option columns after base.SetAll has filled the shared
        /// settings, then logs the result without the passwords. Port columns that are empty or not
        /// numeric fall back to 21; for example "abc" gives 21. The Boolean.Parse calls outside a
        /// try accept only true or false text in any letter case, so a row holding "1" or an empty
        /// string there makes SetAll throw.
        /// </summary>
        protected override void SetAll(System.Data.DataRow row)
        {
            base.SetAll(row);

            this.FtpHost = row["FtpHost"].ToString();
            this.FtpUser = row["FtpUser"].ToString();

            try
            {
                this.FtpPort = (int)Int32.Parse(row["FtpPort"].ToString());
            }
            catch (Exception)
            {
                this.FtpPort = 21;
            }

            // The column is expected to hold the encrypted hex form; it is stored as is and only
            // decoded when FtpPassPlain is read.
            this.FtpPass = row["FtpPass"].ToString();
            this.FtpOverSSL = Boolean.Parse(row["FtpOverSSL"].ToString());
            this.SecondaryFtpHost = row["SecondaryFtpHost"].ToString();
            this.SecondaryFtpUser = row["SecondaryFtpUser"].ToString();

            try
            {
                this.SecondaryFtpPort = (int)Int32.Parse(row["SecondaryFtpPort"].ToString());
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
            // IncludeAudio and UseActiveFtp share one try. If the IncludeAudio column is missing
            // or cannot be parsed, UseActiveFtp is skipped too and both keep their current values.
            // If only UseActiveFtp fails, the freshly parsed IncludeAudio is kept.
            try
            {
                this.IncludeAudio = Boolean.Parse(row["IncludeAudio"].ToString());
                this.UseActiveFtp = Boolean.Parse(row["UseActiveFtp"].ToString());
            }
            catch (Exception)
            {
                Log.Debug("SetAll", "Using default values for audio and active ftp");
            }


            Log.Info("SetAll", "  FTP Host: " + this.FtpHost);
            Log.Info("SetAll",  "  FTP Port: " + this.FtpPort);
            Log.Info("SetAll", "  FTP user: " + this.FtpUser);
            Log.Info("SetAll", "  FTP over SSL: " + this.FtpOverSSL.ToString());
            Log.Info("SetAll", "  Secondary FTP Host: " + this.SecondaryFtpHost);
            Log.Info("SetAll", "  Secondary FTP Port: " + this.SecondaryFtpPort);
            Log.Info("SetAll", "  Secondary FTP user: " + this.SecondaryFtpUser);
            Log.Info("SetAll", "  Secondary FTP over SSL: " + this.SecondaryFtpOverSSL.ToString());
            Log.Info("SetAll", "  Videocodec: " + this.VideoCodec);
            Log.Info("SetAll", "  Include tracking data: " + this.IncludeTrackingData.ToString());
            Log.Info("SetAll", "  Suppress Privacy Masks: " + this.SuppressPrivacyMasksInAviExportService.ToString());
            Log.Info("SetAll", "  Include Audio: " + this.IncludeAudio.ToString());
            Log.Info("SetAll", "  Use Active Ftp: " + this.UseActiveFtp.ToString());
        }

        /// <summary>
        /// Always returns an enabled target. The password is decrypted here, so the snapshot
        /// carries clear text and does not follow later changes to this configuration.
        /// </summary>
        public FtpConfiguration GetPrimaryFtpConfiguration()
        {
            FtpConfiguration cfg = new FtpConfiguration();

            cfg.Enabled = true;
            cfg.Host = this.FtpHost;
            cfg.Port = this.FtpPort;
            cfg.User = this.FtpUser;
            cfg.Pass = this.FtpPassPlain;
            cfg.FtpOverSSL = this.FtpOverSSL;

            return cfg;
        }

        /// <summary>
        /// The secondary target counts as enabled only when its host is non-empty, so the default
        /// empty host disables it.
        /// </summary>
        public FtpConfiguration GetSecondaryFtpConfiguration()
        {
            FtpConfiguration cfg = new FtpConfiguration();

            cfg.Enabled = !string.IsNullOrEmpty(this.SecondaryFtpHost);
            cfg.Host = this.SecondaryFtpHost;
            cfg.Port = this.SecondaryFtpPort;
            cfg.User = this.SecondaryFtpUser;
            cfg.Pass = this.SecondaryFtpPassPlain;
            cfg.FtpOverSSL = this.SecondaryFtpOverSSL;

            return cfg;
        }

        public string FtpHost { get; set; }
        public int FtpPort { get; set; }
        public bool FtpOverSSL { get; set; }
        public string FtpUser { get; set; }
        /// <summary>
        /// Excluded from XML so that only the encrypted FtpPass is serialized. Reading converts the
        /// hex text to bytes, decrypts them with Key, strips the padding and decodes UTF-8.
        /// </summary>
        [XmlIgnore]
        public string FtpPassPlain
        {
            get
            {
                byte[] baRealFtpPass = SolneDor.Base.StringUtils.StringToByteArrayHex(this.FtpPass);
                byte[] baDecryptedFtpPassWithPadding = new byte[0];
                try
                {
                    // A decryption failure is swallowed, which leaves the empty array to pass
                    // through RemovePadding and the UTF-8 decoding.
                    SolneDor.Base.CryptUtils.DecryptDES(Key, baRealFtpPass, out baDecryptedFtpPassWithPadding);
                }
                catch (Exception e)
                {
                    // let it be, it might just not have been encrypted before, invokation of null string will be corrected soon after
                }
                byte[] baRealFtpPasswordBlob = SolneDor.Base.CryptUtils.RemovePadding(baDecryptedFtpPassWithPadding);
                string realFtpPasswordString = System.Text.Encoding.UTF8.GetString(baRealFtpPasswordBlob);
                return realFtpPasswordString;
            }
            set
            {
                // Encoding.GetBytes throws on a null value before the try is reached, so this
                // setter needs a non-null string. The bytes are padded through AddPadding with 16
                // before encryption.
                byte[] baRealFtpPasswordBlob = System.Text.Encoding.UTF8.GetBytes(value);
                byte[] baRealFtpPasswordBlobWithPadding = SolneDor.Base.CryptUtils.AddPadding(16, baRealFtpPasswordBlob);
                byte[] baEncryptedFtpPassWithPadding = new byte[0];
                try
                {
                    SolneDor.Base.CryptUtils.EncryptDES(Key, baRealFtpPasswordBlobWithPadding, out baEncryptedFtpPassWithPadding);
                }
                catch (Exception e)
                {
                    // let it be, it might just not have been encrypted before, invokation of null string will be corrected soon after
                }
                // If encryption threw, this stores the hex of the empty array instead of an
                // encrypted value.
                this.FtpPass = SolneDor.Base.StringUtils.ByteArrayToStringHex(baEncryptedFtpPassWithPadding);
            }
        }
        public string FtpPass { get; set; } //ftp password
        public string SecondaryFtpHost { get; set; }
        public int SecondaryFtpPort { get; set; }
        public bool SecondaryFtpOverSSL { get; set; }
        public string SecondaryFtpUser { get; set; }
        /// <summary>
        /// Same encode and decode scheme as FtpPassPlain, applied to SecondaryFtpPass.
        /// </summary>
        [XmlIgnore]
        public string SecondaryFtpPassPlain
        {
            get
            {
                // A null or empty stored value returns an empty password without touching the hex
                // and decryption routines.
                if (string.IsNullOrEmpty(this.SecondaryFtpPass))
                {
                    return string.Empty;
                }

                byte[] baRealFtpPass = SolneDor.Base.StringUtils.StringToByteArrayHex(this.SecondaryFtpPass);
                byte[] baDecryptedFtpPassWithPadding = new byte[0];
                try
                {
                    SolneDor.Base.CryptUtils.DecryptDES(Key, baRealFtpPass, out baDecryptedFtpPassWithPadding);
                }
                catch (Exception e)
                {
                    // let it be, it might just not have been encrypted before, invokation of null string will be corrected soon after
                }
                byte[] baRealFtpPasswordBlob = SolneDor.Base.CryptUtils.RemovePadding(baDecryptedFtpPassWithPadding);
                string realFtpPasswordString = System.Text.Encoding.UTF8.GetString(baRealFtpPasswordBlob);
                return realFtpPasswordString;
            }
            set
            {
                byte[] baRealFtpPasswordBlob = System.Text.Encoding.UTF8.GetBytes(value);
                byte[] baRealFtpPasswordBlobWithPadding = SolneDor.Base.CryptUtils.AddPadding(16, baRealFtpPasswordBlob);
                byte[] baEncryptedFtpPassWithPadding = new byte[0];
                try
                {
                    SolneDor.Base.CryptUtils.EncryptDES(Key, baRealFtpPasswordBlobWithPadding, out baEncryptedFtpPassWithPadding);
                }
                catch (Exception e)
                {
                    // let it be, it might just not have been encrypted before, invokation of null string will be corrected soon after
                }
                this.SecondaryFtpPass = SolneDor.Base.StringUtils.ByteArrayToStringHex(baEncryptedFtpPassWithPadding);
            }
        }
        public string SecondaryFtpPass { get; set; } //ftp password
        public string VideoCodec { get; set; }
        public bool IncludeTrackingData { get; set; }
        public bool IncludeAudio { get; set; }
        public bool UseActiveFtp { get; set; }
        public bool SuppressPrivacyMasksInAviExportService;
    }
}
