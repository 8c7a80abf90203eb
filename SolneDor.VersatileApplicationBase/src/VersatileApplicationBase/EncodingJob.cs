/*
 * Fields describing one encoding request. SubDirectory and FileName default to null, and Width,
 * Height and Framerate default to -1. The job inherits the blocking completion signal.
 */
using SolneDor.BusinessLogic;

using System.Xml.Serialization;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase
{
    public class EncodingJob : LoggedJob
    {
        public bool ReduceFramerate;
        public bool ShowTextOverlay;
        public AlarmSequenceExportFormat ExportFormat;

        public string SubDirectory = null;
        public string FileName = null;

        // -1 --> Keep Resolution
        public int Width = -1;
        public int Height = -1;
        public int Framerate = -1;
    }
}
