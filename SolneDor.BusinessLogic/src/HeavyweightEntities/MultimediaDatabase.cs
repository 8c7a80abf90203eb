using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.Base.Cryptography;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class MultimediaDatabase : HeavyweightEntity
    {
        public MultimediaDatabase () :
            this (1052, "unnamed")
        {
        }

        public MultimediaDatabase (long id, string name) :
            this (id, name, -1)
        {
        }

        [XmlElement]
        public OverwriteProtectionExpiration OverwriteProtectionExpiration { get; set; } = new OverwriteProtectionExpiration();

        public MultimediaDatabase (long id, string name, long mediaID) :
            base (id, name, EntityType.MultimediaDatabase, mediaID)
        {
            this.BackupPath = string.Empty;
            this.BackupEnabled = false;
            this.SetBackupPass(string.Empty);
            this.BackupTime = 3600000;
            this.BackupLast24Hours = false;
            this.SetManualExportPass(string.Empty);
            this.DataAgingTime = 7200000;
        }

        /// <summary>
        ///     Sets if the backup is enabled
        /// </summary>
        public bool BackupEnabled { get; set; }

        /// <summary>
        ///     Sets the folder in which the backups are saved.
        /// </summary>
        public string BackupPath { get; set; }

        /// <summary>
        ///     Encrypted password of the backup
        /// </summary>
        public string BackupPass { get; set; }

        public int BackupPassLength { get; set; }

        /// <summary>
        ///     Sets the interval of time after which the MultimediaDatabase
        ///     will save a full backup.
        /// </summary>
        public long BackupTime { get; set; }

        /// <summary>
        ///     If true, backups creates only a backup with the last 24 hours
        /// </summary>
        public bool BackupLast24Hours { get; set; }

        public bool ShouldCreateSubdirectories { get; set; }

        /// <summary>
        /// Gets or sets whether human readable file names should be created.
        /// </summary>
        public bool ShouldCreateHumanReadableHtmlReportName { get; set; }

        /// <summary>
        /// Interval as which data older than one day should be copied
        /// to cold storage (in milliseconds).
        /// </summary>
        public long DataAgingTime { get; set; }

        public string ManualExportTemporaryPath { get; set; }
        public string ManualExportPass { get; set; }
        public int ManualExportPassLength { get; set; }

        public bool AreAesPasswords { get; set; }

        public void SetBackupPass (string pass)
        {
            if (string.IsNullOrWhiteSpace(pass))
            {
                this.BackupPass = "";
                this.BackupPassLength = 0;
            }
            else
            {
                AesEncryption encryption = new AesEncryption (AesGeneralPurposeKey.AESKeyBytes);

                byte[] data = encryption.Encrypt(StringUtils.StringToByteArrayUTF8(pass));

                this.BackupPass = StringUtils.ByteArrayToStringHex(data);
                this.BackupPassLength = pass.Length;
            }
        }

        public void SetManualExportPass (string pass)
        {
            if (string.IsNullOrWhiteSpace(pass))
            {
                this.ManualExportPass = "";
                this.ManualExportPassLength = 0;
            }
            else
            {
                AesEncryption encryption = new AesEncryption (AesGeneralPurposeKey.AESKeyBytes);

                byte[] data = encryption.Encrypt(StringUtils.StringToByteArrayUTF8(pass));

                this.ManualExportPass = StringUtils.ByteArrayToStringHex(data);
                this.ManualExportPassLength = pass.Length;
            }
        }

        public string GetBackupPass ()
        {
            if (this.BackupPass.Length == 0)
            {
                return string.Empty;
            }
            if (this.AreAesPasswords == false)
            {
                return "pass";
            }
            AesDecryption decryption = new AesDecryption (AesGeneralPurposeKey.AESKeyBytes);
            byte[] tempPass = decryption.DecryptWithPrependedIv(StringUtils.StringToByteArrayHex(this.BackupPass));
            return StringUtils.ByteArrayToStringUTF8(tempPass);
        }

        public string GetManualExportPass ()
        {
            if (this.ManualExportPass.Length == 0)
            {
                return string.Empty;
            }
            if (this.AreAesPasswords == false)
            {
                return "pass";
            }
            AesDecryption decryption = new AesDecryption (AesGeneralPurposeKey.AESKeyBytes);
            byte[] tempPass = decryption.DecryptWithPrependedIv(StringUtils.StringToByteArrayHex(this.ManualExportPass));
            return StringUtils.ByteArrayToStringUTF8(tempPass);
        }
    }
}
