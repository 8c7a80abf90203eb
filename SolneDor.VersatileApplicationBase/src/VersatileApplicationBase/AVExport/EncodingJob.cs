/*
 * Carries the settings of one encoding job: export format, frame rate reduction, text overlay,
 * output size, frame rate, subdirectory and file name. Width, Height and Framerate start at -1.
 */
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase.AVExport
{
    public class EncodingJob : LoggedJob
    {
        public bool ReduceFramerate;
        public bool ShowTextOverlay;
        public AlarmSequenceExportFormat ExportFormat;
        public int Width = -1;
        public int Height = -1;
        public int Framerate = -1;
        public string SubDirectory;                       // can be used to create subdirectories under LocalRootDirectory
        public string FileName;                           // output filename
    }
}
