/*
 * Describes one FTP upload, either a single file or all files of a local directory, with a
 * completion callback.
 */
using System;

namespace SolneDor.VersatileApplicationBase.AVExport
{
    public class FtpJob : LoggedJob
    {
        public string LocalRootDirectory { get; set; }
        public string LocalSubDirectory { get; set; }
        public string FullFilename { get; set; }
        public Action FinishedAction { get; set; }
        /// <summary>
        /// Set once in the constructor; it starts the job's one-hour retry lifetime.
        /// </summary>
        public DateTime CreatedTime { get; }

        public FtpJob()
        {
            CreatedTime = DateTime.Now;
        }

    }
}
