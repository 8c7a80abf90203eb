/*
 * Holds the settings for one export. These cover the output file, the sequences to export, audio
 * and I-frame options, frame rate, encoder, format, optional scaling and the image processors.
 */
using System.Collections.Generic;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Enums;

namespace Lanratra.Media.Contract.Interfaces
{
    public interface IExportSettings
    {
        List<IImageProcessor> ImageProcessors { get; }

        /// <summary>
        /// Read-only here; it is changed only through SetExportFileName.
        /// </summary>
        string ExportFileName { get; }
        List<IExportSequence> ExportSequences { get; set; }
        bool IgnoreUserRights { get; }
        bool IncludeAudio { get; }
        bool OnlyIFrames { get; }
        int ExportFps { get; }
        AviEncoder Encoder { get; set; }
        /// <summary>
        /// NewWidth and NewHeight are paired with this scaling flag.
        /// </summary>
        bool ScaleExport { get; set; }
        int NewWidth { get; set; }
        int NewHeight { get; set; }
        ExportFormat ExportFormat { get; set; }
        /// <summary>
        /// Window handle used as owner of the codec configuration dialog.
        /// </summary>
        nint ConfigWindowPointer { get; set; }
        VideoDefinition VideoDefinition { get; set; }

        void SetExportFileName(string fileName);
    }
}
