using System.Collections.Generic;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Enums;
using Lanratra.Media.Contract.Interfaces;

namespace Lanratra.Export
{
    /// <summary>
    /// The target file, the format and the sequences of one export, exported in list order.
    /// </summary>
    public class ExportSettings : IExportSettings
    {
        public ExportSettings(string exportFileName, ExportFormat exportFormat, List<IExportSequence> exportSequences)
        {
            ExportFileName = exportFileName;
            ExportFormat = exportFormat;
            ExportSequences = exportSequences;
        }

        public List<IImageProcessor> ImageProcessors { get; set; } = new List<IImageProcessor>();
        public string ExportFileName { get; private set; }
        public List<IExportSequence> ExportSequences { get; set; }
        public bool IgnoreUserRights { get; set; }
        public bool IncludeAudio { get; set; }
        public bool OnlyIFrames { get; set; }
        public int ExportFps { get; set; }
        public AviEncoder Encoder { get; set; }
        public bool ScaleExport { get; set; }
        public int NewWidth { get; set; }
        public int NewHeight { get; set; }
        public ExportFormat ExportFormat { get; set; }
        public nint ConfigWindowPointer { get; set; }
        public VideoDefinition VideoDefinition { get; set; }

        public void SetExportFileName(string fileName)
        {
            ExportFileName = fileName;
        }
    }
}
