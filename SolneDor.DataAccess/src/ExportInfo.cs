#region Usings

using System;
using System.Collections.Generic;

#endregion // Usings

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Holds export information as received from the SolneDor.
    /// </summary>
    public class ExportInfo
    {
        #region Constructor

        /// <summary>
        /// Leaves both paths null and DownloadTotalBytes 0.
        /// </summary>
        internal ExportInfo(long sequenceID)
        {
            SequenceID = sequenceID;
            ExportFileInfos = new List<ExportFileInfo>();
        }

        /// <summary>
        /// Holds export information as received from the SolneDor.
        /// </summary>
        /// <param name="sequenceID">Export sequence id</param>
        /// <param name="localBasePath">Path where files were downloaded to</param>
        /// <param name="localFullPath">Path where files were downloaded to + sequence id </param>
        /// <param name="totalBytes">Total amount of bytes that need to be downloaded.</param>
        public ExportInfo(long sequenceID, string localBasePath, string localFullPath, int totalBytes)
        {
            SequenceID = sequenceID;
            ExportFileInfos = new List<ExportFileInfo>();

            LocalBasePath = localBasePath;
            LocalFullPath = localFullPath;
            // The int argument is widened to long, so this constructor can only take totals up to
            // int.MaxValue.
            DownloadTotalBytes = totalBytes;
        }

        #endregion //Constructor

        #region Methods

        internal ExportFileInfo Get(string hash)
        {
            // Returns the first entry with a matching hash, or null if there is none. When hashes
            // are duplicated, later entries are never returned. A null hash matches entries whose
            // Hash is null.
            return ExportFileInfos.Find(efi => String.Equals(hash, efi.Hash, StringComparison.Ordinal));
        }

        #endregion // Methods

        #region Properties

        internal long SequenceID;

        internal string LocalBasePath;

        internal string LocalFullPath;

        /// <summary>
        /// All export data for files needed.
        /// </summary>
        public List<ExportFileInfo> ExportFileInfos
        {
            get;
            internal set;
        }

        /// <summary>
        /// Number of bytes that are needed to be downloaded.
        /// </summary>
        public long DownloadTotalBytes
        {
            get;
            internal set;
        }

        /// <summary>
        /// Rescans the whole list on every read, so the cost grows with the number of entries.
        /// </summary>
        internal int FilesProcessed => ExportFileInfos.FindAll(efi => efi.Processed).Count;

        /// <summary>
        /// True for an empty list, because 0 equals 0.
        /// </summary>
        internal bool AllFilesProcessed => FilesProcessed == ExportFileInfos.Count;

        #endregion // Properties

        #region Overridden Members

        /// <summary>A text i.e. used for logging.</summary>
        /// <returns>A text.</returns>
        public override string ToString()
        {
            return String.Format("{0} for sequence {1} with {2} file entries", GetType(), SequenceID, ExportFileInfos.Count);
        }

        #endregion // Overridden Members
    }
}
