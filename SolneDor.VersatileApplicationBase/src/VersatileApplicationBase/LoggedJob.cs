using SolneDor.BusinessLogic;
using System.Xml.Serialization;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Adds the video source and the exported media time range to a blocking job.
    /// </summary>
    public class LoggedJob : BlockingJob
    {
        public long VideoSourceID;
        public long MediaTimeStart; // timestamp begin of export material
        public long MediaTimeStop; // timestamp end of export material
        public string VideoSourceName; // for logging purpose
    }
}
