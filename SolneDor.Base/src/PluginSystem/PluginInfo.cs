/*
 * Plugin description that is either deserialized from plugin.xml or built from a folder's DLLs.
 * SignatureValid is excluded from the XML, so it only reflects validation done in this process.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.Base.PluginSystem
{
    public class PluginInfo
    {
        #region Constructor

        public PluginInfo()
        {
        }

        #endregion

        #region Public Members

        public string Name;
        public int Type;
        public string SigningDate;
        public List<FileHash> FileHashes = new List<FileHash>();
        public string Architecture;

        [XmlIgnore]
        public bool SignatureValid;

        public const int TYPE_MISC = 0;
        public const int TYPE_ACCESS_CONTROL = 1;
        public const string ARCHITECTURE_X86 = "x86";
        public const string ARCHITECTURE_X64 = "x64";

        #endregion
    }
}
