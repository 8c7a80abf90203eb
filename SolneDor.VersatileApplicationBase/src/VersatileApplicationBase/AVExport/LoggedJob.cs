/*
 * Holds the video source and media time range that are reported in the automated-export event.
 */
namespace SolneDor.VersatileApplicationBase.AVExport
{
    public class LoggedJob : BlockingJob
    {
        public long VideoSourceID;
        public long MediaTimeStart;
        public long MediaTimeStop;
        public string VideoSourceName;

        public LoggedJob()
        {
            
        }
    }
}
