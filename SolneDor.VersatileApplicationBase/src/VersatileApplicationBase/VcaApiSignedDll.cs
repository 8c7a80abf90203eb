/*
 * Computes and checks a SHA-1 fingerprint over a plugin's metadata and the contents of its files.
 * ComputeHash stamps the current time and builds one string from it. The string holds the time,
 * manufacturer, plugin name and architecture, then each file's name, length and MD5 digest. It
 * stores that string's SHA-1 as lowercase hex in Hash. VerifyHash rebuilds the same string from
 * the stored SigningDate and the current files, then compares, so both depend on PluginFilesInfo
 * listing the files in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace SolneDor.VersatileApplicationBase
{
    public class VcaApiSignedDll
    {
        /// <summary>
        /// File names only, kept in step with PluginFilesInfo by its setter; loading code uses
        /// these names to find the files again.
        /// </summary>
        public readonly List<String> PluginFiles = new List<string>();
        public DateTime SigningDate;
        public string Hash = String.Empty;
        public string Manufacturer;
        public string PluginName;

        public string
            Architecture;

        private List<FileInfo> _pluginFilesInfoList = new List<FileInfo>();

        [XmlIgnore]
        public List<FileInfo> PluginFilesInfo
        {
            get { return _pluginFilesInfoList; }
            // Replacing the list also rebuilds PluginFiles from the new entries' names, so both
            // lists share one order.
            set
            {
                _pluginFilesInfoList.Clear();
                PluginFiles.Clear();
                _pluginFilesInfoList = value;
                foreach (var file in _pluginFilesInfoList)
                {
                    PluginFiles.Add(file.Name);
                }
            }
        }

        /// <summary>
        /// Capability flags are serialized under these element names but are not part of the hashed
        /// string.
        /// </summary>
        [XmlElement(ElementName = "VcaPluginLPR")]
        public bool CanLpr { get; set; }
        [XmlElement(ElementName = "VcaPluginOT")]
        public bool CanObjectTracking { get; set; }

        internal bool ComputeHash() {
            SigningDate = DateTime.Now;
            // The signing time enters as a FileTime tick count, so the same files signed at two
            // moments give different hashes, and VerifyHash needs the same SigningDate.
            String toBeHashed = SigningDate.ToFileTime() + Manufacturer + PluginName + Architecture;
            foreach (var filesInfo in PluginFilesInfo)
            {
                string md5Hashed = computeMD5sum(filesInfo.FullName);
                // Fields are joined with no separator, and file order matters: swapping two files
                // changes the string and so the hash.
                toBeHashed += filesInfo.Name + filesInfo.Length + md5Hashed;
            }
            SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();

            foreach (var b in sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(toBeHashed)))
            {
                // Convert.ToString adds no leading zero, so byte 0x0A gives "a" and is padded to
                // "0a", keeping two characters per byte and 40 in all for SHA-1.
                string hex = Convert.ToString(b, 16);
                if (hex.Length == 1)
                {
                    hex = "0" + hex;
                }
                Hash += hex;
            }
            return true;
        }

        /// <summary>
        /// Reads the whole file from disk; a missing or unreadable file throws out of ComputeHash
        /// or VerifyHash.
        /// </summary>
        private string computeMD5sum(string file)
        {
            FileStream fs = System.IO.File.OpenRead(file);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            byte[] hash = md5.ComputeHash(fs);
            fs.Close();
            // Yields 32 lowercase hex characters, e.g. bytes 1F-A0 become "1fa0".
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }

        /// <summary>
        /// Repeats ComputeHash's string building without touching SigningDate, so a change to any
        /// file's bytes, size or name, to the metadata or to the file order makes the result false.
        /// </summary>
        internal bool VerifyHash()
        {
            String toBeHashed = SigningDate.ToFileTime() + Manufacturer + PluginName+ Architecture;
            foreach (var filesInfo in PluginFilesInfo)
            {
                string md5Hashed = computeMD5sum(filesInfo.FullName);
                toBeHashed += filesInfo.Name + filesInfo.Length + md5Hashed;
            }
            SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();

            var hashBytes = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(toBeHashed));
            string hashedString = string.Empty;
            for (int i = 0; i < hashBytes.Length; i++)
            {
                string hex = Convert.ToString(hashBytes[i], 16);
                if (hex.Length == 1)
                {
                    hex = "0" + hex;
                }
                hashedString += hex;
            }

            // The comparison is exact and case-sensitive; both sides are lowercase hex.
            return hashedString == Hash ? true : false;
        }
    }
}
