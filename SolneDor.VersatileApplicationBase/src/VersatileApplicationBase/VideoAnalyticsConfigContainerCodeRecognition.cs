/*
 * Configures the container-code module by fixing its name and its SolneDorCCRConfig table.
 * GetTableName returns that same table so the inherited GetAll keeps it.
 */
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase
{
    public class VideoAnalyticsConfigContainerCodeRecognition : VideoAnalyticsConfigAdaptiveRecognitionHungary
    {
        public VideoAnalyticsConfigContainerCodeRecognition(IFileSystem fileSystem) : base(fileSystem)
        {
            this.Name = "CCR-Modul";
            this.Tablename = "SolneDorCCRConfig";
        }

        protected override string GetTableName() => "SolneDorCCRConfig";
    }
}
