/*
 * Holds one signature record for a plugin's files. SignFiles builds and hashes the record, and
 * WriteXml saves it. ReadXml loads it and reattaches the listed files from the XML file's own
 * directory, and VerifyHash rechecks them. The properties and IncludedFiles read that record, so
 * they need SignFiles or a successful ReadXml first, or they dereference null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace SolneDor.VersatileApplicationBase
{
    public class VcaApiSigning
    {
        private VcaApiSignedDll _signedDll;

        public string Manufacturer => _signedDll.Manufacturer;
        public string PluginName => _signedDll.PluginName;
        public string Architecture => _signedDll.Architecture;

        public bool CanLpr => _signedDll.CanLpr;
        public bool CanObjectTracking => _signedDll.CanObjectTracking;

        /// <summary>
        /// Always replaces any earlier record; the hash covers the time of this call.
        /// </summary>
        public bool SignFiles(string manufacturer, string pluginName, string architecture, List<FileInfo> files, bool canLpr, bool canObjectTracking)
        {
            _signedDll = new VcaApiSignedDll
            {
                Manufacturer = manufacturer,
                PluginName = pluginName,
                Architecture = architecture,
                PluginFilesInfo = files,
                CanLpr = canLpr,
                CanObjectTracking = canObjectTracking
            };
            return _signedDll.ComputeHash();
        }

        /// <summary>
        /// Creates or overwrites the file; members marked XmlIgnore, such as the FileInfo list, are
        /// not written.
        /// </summary>
        public bool WriteXml(string file)
        {
            XmlSerializer ser = new XmlSerializer(typeof(VcaApiSignedDll));
            FileStream fs = new FileStream(file, FileMode.Create);
            ser.Serialize(fs, _signedDll);
            fs.Close();
            return true;
        }

        /// <summary>
        /// Returns false only when deserialization fails; errors opening the file or listing the
        /// directory propagate.
        /// </summary>
        public bool ReadXml(string file)
        {
            XmlSerializer ser = new XmlSerializer(typeof(VcaApiSignedDll));
            FileStream fs = new FileStream(file, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read);
            try
            {
                _signedDll = (VcaApiSignedDll)ser.Deserialize(fs);
            }
            catch (Exception)
            {
                fs.Close();
                return false;
            }

            FileInfo cfgFileInfo = new FileInfo(file);
            // Sorting by position in PluginFiles adds the files in signing order, which the hash
            // depends on; unlisted names get index -1 and are dropped below.
            foreach (string cfgFile in Directory.GetFiles(cfgFileInfo.DirectoryName ?? throw new InvalidOperationException())
                         .OrderBy(f => _signedDll.PluginFiles.ToList().IndexOf(Path.GetFileName(f))))
            {
                FileInfo temp = new FileInfo(cfgFile);
                // Only listed names are attached, and a listed file absent from the directory is
                // simply missing, which makes verification fail.
                if (_signedDll.PluginFiles.Contains(temp.Name))
                {
                    _signedDll.PluginFilesInfo.Add(temp);
                }
            }
            fs.Close();
            return true;
        }
        public bool VerifyHash()
        {
            return _signedDll.VerifyHash();
        }

        public List<FileInfo> IncludedFiles()
        {
            return _signedDll.PluginFilesInfo;
        }
    }
}
