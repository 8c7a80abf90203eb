using System;
using Lanratra.Media.Contract.Enums;

namespace SolneDor.Export.Interfaces.Avi
{
    /// <summary>
    /// The encoder options of an AVI export.
    /// </summary>
    public interface IAviExportSettings : IExportSettings
    {
        AviEncoder Encoder { get; set; }
        bool IgnoreUserRights { get; set; }
        int ExportFps { get; set; }
        bool OnlyIFrames { get; set; }
        bool IncludeAudio { get; set; }
        IntPtr ConfigWindowPointer { get; set; }
        int NewHeight { get; set; }
        int NewWidth { get; set; }
    }
}
