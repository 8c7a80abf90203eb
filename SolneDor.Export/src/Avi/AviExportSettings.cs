using Lanratra.Media.Contract.Enums;
using SolneDor.Export.Interfaces;
using SolneDor.Export.Interfaces.Avi;
using System;
using System.Collections.Generic;
using System.Text;

namespace SolneDor.Export.Avi
{
    /// <summary>
    /// Class with the avi export settings
    /// and information's.
    /// </summary>
    public class AviExportSettings : ExportSettings, IAviExportSettings
    {
        /// <summary>
        /// The constructor only passes its arguments to the base class and sets no property of its
        /// own. Every option added here therefore starts at its type's default: IgnoreUserRights,
        /// OnlyIFrames and IncludeAudio are false, ExportFps is 0, ConfigWindowPointer is
        /// IntPtr.Zero, and Encoder holds the zero value of AviEncoder. NewHeight and NewWidth also
        /// start at 0, which by their own documentation keeps the default image size, so an export
        /// is unscaled unless a caller sets them above 0. Callers that need a frame rate, audio,
        /// key-frame-only output or a specific encoder must set those properties after
        /// construction.
        /// </summary>
        public AviExportSettings(string exportFilename, ExportFormat exportFormat, IList<IExportCameraSettings> exportCameraSettings)
            : base(exportFilename, exportFormat, exportCameraSettings)
        {
        }

        /// <summary>
        /// Change to Uncompressed if you need it.
        /// If you do not support the format change it
        /// to source format.
        /// 
        /// Important for use uncompressed: you need to use
        /// at least windows vista. Alternate is windows xp x64.
        /// </summary>
        public AviEncoder Encoder { get; set; }

        /// <summary>
        /// Change this to true if you want to export the recordings without
        /// checking user rights.
        /// </summary>
        /// <value>
        /// True if read rights are not neccessary.
        /// </value>
        public bool IgnoreUserRights { get; set; }

        /// <summary>
        /// Fps the export should run.
        /// </summary>
        /// <value>
        /// The export FPS.
        /// </value>
        public int ExportFps { get; set; }

        /// <summary>
        /// Define this setting to <c>true</c> if wish to export only IFrames
        /// </summary>
        /// <value>
        /// The only I frames.
        /// </value>
        public bool OnlyIFrames { get; set; }

        /// <summary>
        /// Define this setting to <c>true</c> if wish to export with audio
        /// </summary>
        /// <value>
        /// true if include audio.
        /// </value>
        public bool IncludeAudio { get; set; }

        /// <summary>
        /// Pointer to the config window.
        /// </summary>
        /// <value>
        /// The config window pointer.
        /// </value>
        public IntPtr ConfigWindowPointer { get; set; }

        /// <summary>
        /// Height which we will use to scale the image to export
        /// </summary>
        /// <value>
        /// Declaring 0 will use default image height. Anything bigger than 0 will be used for scaling.
        /// </value>
        public int NewHeight { get; set; }

        /// <summary>
        /// Width which we will use to scale the image to export
        /// </summary>
        /// <value>
        /// Declaring 0 will use default image width. Anything bigger than 0 will be used for scaling.
        /// </value>
        public int NewWidth { get; set; }
    }
    /// <summary>
    /// Which video encoder should be used for avi export
    /// </summary>
    public enum AviExportEncoder
    {
        /// <summary>
        /// Export video source format.
        /// </summary>
        SOURCE_FORMAT = 0,
        /// <summary>
        /// Export video with direct show codec uncompressed
        /// </summary>
        UNCOMPRESSED = 1
    }

    /// <summary>
    /// File format that should be used for image export on avi export
    /// </summary>
    public enum AviExportFileFormat
    {
        /// <summary>
        /// Export video as JPG file format
        /// </summary>
        JPG = 0,
        /// <summary>
        /// Export video as MXF file format
        /// </summary>
        MXG = 1,
        /// <summary>
        /// Export video as AVI file format
        /// </summary>
        AVI = 2
    }
}
