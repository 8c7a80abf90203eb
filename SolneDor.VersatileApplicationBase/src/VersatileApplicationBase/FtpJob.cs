/*
 * An FTP upload request naming either one file or a local directory whose files are all uploaded.
 */
using SolneDor.BusinessLogic;
using System.Xml.Serialization;

namespace SolneDor.VersatileApplicationBase
{
    public class FtpJob : LoggedJob
    {
        public string LocalRootDirectory;
        public string LocalSubDirectory;
        public string FullFilename;
    }
}
