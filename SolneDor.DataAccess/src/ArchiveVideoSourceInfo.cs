/*
 * Holds the description of one archive video source for a documentation import;
 * MultimediaDatabaseImportInfoResponseHelper fills these from a server response and sorts lists of
 * them by Name.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// This class contains infos about Archive Video Sources for documentation imports.
    /// </summary>
    public class ArchiveVideoSourceInfo
    {
        public string Name { get; set; }
        public long OriginalID { get; set; }
        public EntityType OriginalType { get; set; }
        public EntityType OriginalServerType { get; set; }
        public string Hash { get; set; }
        public string Path { get; set; }
        public string OriginalVideoSourceEntityXml { get; set; }
        public string OriginalVideoServerEntityXml { get; set; }

        /// <summary>
        /// The defaults keep every string non-null and the types at VIDEO_SOURCE and VIDEO_SERVER,
        /// so fields a response leaves out still have usable values.
        /// </summary>
        public ArchiveVideoSourceInfo()
        {
            this.Name = string.Empty;
            this.OriginalID = 0;
            this.OriginalType = EntityType.VIDEO_SOURCE;
            this.OriginalServerType = EntityType.VIDEO_SERVER;
            this.Hash = string.Empty;
            this.Path = string.Empty;
            this.OriginalVideoSourceEntityXml = string.Empty;
            this.OriginalVideoServerEntityXml = string.Empty;
        }

        /// <summary>
        /// List and combo displays show the source by its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
