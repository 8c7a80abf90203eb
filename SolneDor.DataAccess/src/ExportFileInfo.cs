#region Usings

using System;

#endregion // Usings

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Stores file info to verify if a file was downloaded correctly at a later time.
    /// </summary>
    public class ExportFileInfo
    {
        #region Constructor

        /// <summary>
        /// Leaves FullName and Hash null and Length 0 until they are set from inside the assembly.
        /// </summary>
        internal ExportFileInfo(){}

        /// <summary>
        /// Create file info to check if a file was downloaded correctly
        /// </summary>
        /// <param name="name">Filename</param>
        /// <param name="hash">Hash of the file</param>
        /// <param name="length">The file size</param>
        public ExportFileInfo(string name, string hash, long length)
        {
            FullName = name;
            Hash = hash;
            Length = length;
        }
        #endregion //Constructor

        #region Internal Fields

        /// <summary>
        /// ExportInfo.Get matches on this value with an ordinal, case-sensitive comparison.
        /// </summary>
        internal string Hash;

        /// <summary>
        /// Starts false. ExportInfo.FilesProcessed counts the entries where it is true.
        /// </summary>
        internal bool Processed;

        #endregion // Internal Fields

        #region Public Properties

        /// <summary>
        /// Fullpath to file on solnedor server
        /// </summary>
        public string FullName
        {
            get;
            internal set;
        }

        /// <summary>
        /// Length of the file
        /// </summary>
        public long Length
        {
            get;
            internal set;
        }

        #endregion //Properties

        #region Overridden Members


        /// <summary>A text i.e. used for logging.</summary>
        /// <returns>A text.</returns>
        public override string ToString()
        {
            // Integer division truncates. For example, 1536 bytes shows as 1 kb, and anything
            // under 1024 bytes shows as 0.
            return String.Format("{0} for file {1} with {2} kb and hash {3}", GetType(), FullName, Length / 1024, Hash);
        }
        #endregion //Overridden Members
    }
}
