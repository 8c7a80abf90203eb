/*
 * Holds the settings of the AV export service: a primary and an optional secondary FTP server, the
 * video codec, and flags for tracking data, privacy masks, audio and active FTP. GetAll flattens
 * the settings into parallel value and column-name arrays, and SetAll reads them back from a
 * DataRow. Both keep the FTP passwords in their encrypted hex form. FtpPassPlain and
 * SecondaryFtpPassPlain convert between that stored form and plain text with DES under a fixed
 * key. GetPrimaryFtpConfiguration and GetSecondaryFtpConfiguration each package one server, with
 * its plain password, into an FtpConfiguration.
 */
using System;
using System.IO.Abstractions;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.AVExport
{
    public class AvExportConfiguration : VersatileApplicationConfig
    {
        /// <summary>
        /// Passed through GetAll and SetAll under a column of the same name; SetAll reads it with
        /// bool.Parse, so a missing or non-boolean value throws.
        /// </summary>
        public bool   SuppressPrivacyMasksInAviExportService;

        /// <summary>
        /// Fixed eight-byte key that both password properties use for DES encryption and
        /// decryption. Field initializers run before the constructor body, so the key is already
        /// set when the constructor assigns the plain passwords.
        /// </summary>
        private readonly byte[] _key = { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF };

        /// <summary>
        /// Assigning FtpPassPlain and SecondaryFtpPassPlain runs their setters, so FtpPass and
        /// SecondaryFtpPass start as the hex of an encrypted, padded empty string rather than as
        /// empty strings. SecondaryFtpHost starts empty, which leaves the secondary server disabled
        /// in GetSecondaryFtpConfiguration.
        /// </summary>
        public AvExportConfiguration(IFileSystem fileSystem) : base(fileSystem)
        {
            Name                  = @"AV Export";
            Tablename             = @"SolneDorAVExport";
            FtpHost               = @"localhost";
            FtpUser               = "";
            FtpPort               = 21;
            FtpPassPlain          = "";
            FtpOverSSL            = false;
            SecondaryFtpHost      = @"";
            SecondaryFtpUser      = "";
            SecondaryFtpPort      = 21;
            SecondaryFtpPassPlain = "";
            SecondaryFtpOverSSL   = false;
            VideoCodec            = string.Empty;
        }
        
        /// <summary>
        /// Returns values and names as two parallel arrays: entry i of ob belongs to the column
        /// named by entry i of str, so any addition or reordering must change both arrays the same
        /// way. Passwords go out as FtpPass and SecondaryFtpPass, the encrypted hex form, never as
        /// plain text.
        /// </summary>
        public override void GetAll(out object[] ob, out string[] str)
        {
            ob = new object[]
            {
                this.ConfigID, 
                this.Name, 
                this.ServiceID, 
                this.ServerIP, 
                this.ServerPort, 
                this.FtpHost, 
                this.FtpUser, 
                this.FtpPort,
                this.FtpPass, 
                this.FtpOverSSL,
                this.SecondaryFtpHost,
                this.SecondaryFtpUser,
                this.SecondaryFtpPort,
                this.SecondaryFtpPass, 
                this.SecondaryFtpOverSSL,
                this.VideoCodec,
                this.IncludeTrackingData,
                this.SuppressPrivacyMasksInAviExportService,
                this.ModulIP, 
                this.ModulPort, 
                this.Port, 
                this.LastChanges,
                this.Force32Bit,
                this.RestartMode,
                this.IncludeAudio,
                this.UseActiveFtp				
            };
            // Most names match the member they pair with, but Force32Bit is stored under "x86" and
            // RestartMode under "PeriodicRestart".
            str = new string[] 
                {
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
        /// Reads this class's columns after the base class has read its own. The stored passwords
        /// are copied as encrypted hex into FtpPass and SecondaryFtpPass, so nothing is decrypted
        /// here. Text columns use ToString, so a DBNull becomes an empty string. The boolean
        /// columns use bool.Parse, which throws on empty or non-boolean text and stops the rest of
        /// the method.
        /// </summary>
        protected override void SetAll(System.Data.DataRow row)
        {
            base.SetAll(row);
            FtpHost      = row["FtpHost"].ToString();
            FtpUser      = row["FtpUser"].ToString();
            // An empty or unparsable port falls back to 21, the standard FTP port, instead of
            // failing the whole load.
            try
            {
                FtpPort = int.Parse(row["FtpPort"].ToString());
            }
            catch (Exception)
            {
                FtpPort  = 21;
            }
            FtpPass      = row["FtpPass"].ToString();
            FtpOverSSL   = Boolean.Parse(row["FtpOverSSL"].ToString());

            SecondaryFtpHost      = row["SecondaryFtpHost"].ToString();
            SecondaryFtpUser      = row["SecondaryFtpUser"].ToString();
            // Same fallback to port 21 as for the primary server.
            try
            {
                SecondaryFtpPort = int.Parse(row["SecondaryFtpPort"].ToString());
            }
            catch (Exception)
            {
                SecondaryFtpPort = 21;
            }
            SecondaryFtpPass      = row["SecondaryFtpPass"].ToString();
            SecondaryFtpOverSSL   = Boolean.Parse(row["SecondaryFtpOverSSL"].ToString());

            VideoCodec            = row["VideoCodec"].ToString();

            IncludeTrackingData                = bool.Parse(row["IncludeTrackingData"].ToString());

            SuppressPrivacyMasksInAviExportService = bool.Parse(row["SuppressPrivacyMasksInAviExportService"].ToString());
            // Both columns share one try block. If IncludeAudio is missing or invalid,
            // UseActiveFtp is not read either, and both keep their current values. If only
            // UseActiveFtp fails, IncludeAudio keeps the value just parsed.
            try
            {
                IncludeAudio       = bool.Parse(row["IncludeAudio"].ToString());
                UseActiveFtp       = bool.Parse(row["UseActiveFtp"].ToString());
            }
            catch (Exception)
            {
                //Column not in row, keep default
                Log.Debug("SetAll", "Using default values for audio and active ftp");
            }
            



            // Logs every loaded setting except the two passwords.
            Log.Info("SetAll", "  FTP Host: "                  + FtpHost);
            Log.Info("SetAll", "  FTP Port: "                  + FtpPort);
            Log.Info("SetAll", "  FTP user: "                  + FtpUser);
            Log.Info("SetAll", "  FTP over SSL: "              + FtpOverSSL);
            Log.Info("SetAll", "  Secondary FTP Host: "        + SecondaryFtpHost);
            Log.Info("SetAll", "  Secondary FTP Port: "        + SecondaryFtpPort);
            Log.Info("SetAll", "  Secondary FTP user: "        + SecondaryFtpUser);
            Log.Info("SetAll", "  Secondary FTP over SSL: "    + SecondaryFtpOverSSL);
            Log.Info("SetAll", "  Videocodec: "                + VideoCodec);
            Log.Info("SetAll", "  Include tracking data: "     + IncludeTrackingData);
            Log.Info("SetAll", "  Suppress Privacy Masks: "    + SuppressPrivacyMasksInAviExportService);
            Log.Info("SetAll", "  Include Audio: "             + IncludeAudio);
            Log.Info("SetAll", "  Use Active Ftp: "            + UseActiveFtp);
        }

        #region Primary and Secondary FTP

        /// <summary>
        /// Get the FTP configuration of the primary FTP server
        /// </summary>
        public FtpConfiguration GetPrimaryFtpConfiguration()
        {
            // The primary server is always marked enabled, and its password is handed over
            // decrypted through FtpPassPlain.
            return new FtpConfiguration()
            {
                Enabled   = true,
                Host      = this.FtpHost,
                Port      = this.FtpPort,
                User      = this.FtpUser,
                Pass      = this.FtpPassPlain,
                FtpOverSSL = FtpOverSSL,
            };
        }

        /// <summary>
        /// Get the FTP configuration of the secondary FTP server (if configured)
        /// </summary>
        public FtpConfiguration GetSecondaryFtpConfiguration()
        {
            // Enabled only when a secondary host is set, so the constructor's empty host means
            // there is no secondary server.
            return new FtpConfiguration()
            {
                Enabled       = !string.IsNullOrEmpty(SecondaryFtpHost),
                Host          = this.SecondaryFtpHost,
                Port          = this.SecondaryFtpPort,
                User          = this.SecondaryFtpUser,
                Pass          = this.SecondaryFtpPassPlain,
                FtpOverSSL   = SecondaryFtpOverSSL,
            };
        }
        #endregion
        #region Properties

        public string FtpHost { get; set; }
        public int FtpPort { get; set; }
        public bool FtpOverSSL { get; set; }
        public string FtpUser { get; set; }
        /// <summary>
        /// XmlIgnore keeps the plain text out of XML serialization; only FtpPass, the hex of the
        /// DES-encrypted bytes, is stored.
        /// </summary>
        [XmlIgnore]
        public string FtpPassPlain {
            // Turns the hex string back into bytes, decrypts them with _key, strips the padding
            // and decodes the result as UTF-8. If decryption throws, the failure is only logged,
            // and whatever decryptedPaddedPass then holds, initially an empty array, is still
            // passed on to RemovePadding.
            get
            {
	            byte[] encryptedPass = StringUtils.StringToByteArrayHex(FtpPass);
		        byte[] decryptedPaddedPass = new byte[] {};
		        try
		        {
			        CryptUtils.DecryptDES(_key, encryptedPass, out decryptedPaddedPass);
		        }
		        catch(Exception e)
		        {
			        Log.Warn("FtpPassPlain", e.ToString());
		        }
		        byte[] decryptedPass = CryptUtils.RemovePadding(decryptedPaddedPass);
		        return System.Text.Encoding.UTF8.GetString(decryptedPass);
	        }
	        // Encodes the text as UTF-8, pads it with AddPadding(16, …), DES-encrypts it with _key
	        // and stores the result as hex in FtpPass. If encryption throws, the warning is logged
	        // and FtpPass becomes the hex of whatever encryptedPass then holds, initially an empty
	        // array.
	        set
	        {
		        byte[] clearPass = System.Text.Encoding.UTF8.GetBytes(value);
		        byte[] paddedClearPass = CryptUtils.AddPadding(16, clearPass);
		        byte[] encryptedPass = new byte[] {};
		        try
		        {
		            CryptUtils.EncryptDES(_key, paddedClearPass, out encryptedPass);
		        }
		        catch(Exception e)
		        {
		            Log.Warn("FtpPassPlain", e.ToString());
		        }

		        FtpPass = StringUtils.ByteArrayToStringHex(encryptedPass);
	        }
        }
        /// <summary>
        /// Encrypted hex form of the primary password; GetAll writes it and SetAll reads it.
        /// </summary>
        public string FtpPass { get; set; }

        public string SecondaryFtpHost { get; set; }
        public int SecondaryFtpPort { get; set; }
        public bool SecondaryFtpOverSSL { get; set; }
        public string SecondaryFtpUser { get; set; }
        /// <summary>
        /// Excluded from XML serialization like FtpPassPlain, so only SecondaryFtpPass carries the
        /// stored form.
        /// </summary>
        [XmlIgnore]
        public string SecondaryFtpPassPlain
        {
	        get
	        {
                // A null or empty stored password returns an empty string without reaching the
                // decryption code.
                if (string.IsNullOrEmpty(SecondaryFtpPass))
	                return string.Empty;

	            byte[] encryptedPass = StringUtils.StringToByteArrayHex(SecondaryFtpPass);
		        byte[] decryptedPaddedPass = new byte[] {};
		        try
		        {
			        CryptUtils.DecryptDES(_key, encryptedPass, out decryptedPaddedPass);
		        }
		        catch(Exception e)
		        {
			        Log.Warn("SecondaryFtpPassPlain", e.ToString());
		        }
		        byte[] decryptedPass = CryptUtils.RemovePadding(decryptedPaddedPass);
		        return System.Text.Encoding.UTF8.GetString(decryptedPass);
	        }
	        // Same pad, encrypt and hex steps as the FtpPassPlain setter, but the result goes into
	        // SecondaryFtpPass.
	        set
	        {
		        byte[] clearPass = System.Text.Encoding.UTF8.GetBytes(value);
		        byte[] paddedClearPass = CryptUtils.AddPadding(16, clearPass);
		        byte[] encryptedPass = new byte[] {};
		        try
		        {
		            CryptUtils.EncryptDES(_key, paddedClearPass, out encryptedPass);
		        }
		        catch(Exception e)
		        {
		            Log.Warn("SecondaryFtpPassPlain", e.ToString());
		        }

		        SecondaryFtpPass = StringUtils.ByteArrayToStringHex(encryptedPass);
	        }
        }
        /// <summary>
        /// Encrypted hex form of the secondary password, written by GetAll and read by SetAll.
        /// </summary>
        public string SecondaryFtpPass { get; set; }
        public string VideoCodec { get; set; }
        public bool IncludeTrackingData { get; set; }
        public bool IncludeAudio { get; set; }
        public bool UseActiveFtp { get; set; }

        #endregion
    }
}
