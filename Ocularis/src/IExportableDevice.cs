using System;

namespace Ocularis
{
    /// <summary>
    /// State of an export that a device runs itself.
    /// </summary>
    public enum ExportState { esInvalid, Idle, Finished, Cancelled, Error }

    /// <summary>
    /// Video codec an exported file is written with.
    /// </summary>
    public enum VideoExportCodec { }

    /// <summary>
    /// A camera that exports a time range to a file itself; an export is known by the ID that
    /// Export returns.
    /// </summary>
    public interface IExportableDevice
    {
        bool IsExportable();

        bool HasPreamble();

        string Export(DateTime startTime, DateTime endTime, string filePath, bool hasAudio, VideoExportCodec videoCodec, string overlay, string otherOptions);

        string ExportWithMask(DateTime startTime, DateTime endTime, string filePath, bool hasAudio, VideoExportCodec videoCodec, string overlay, string otherOptions, string exportMaskPoints);

        int GetExportCompletionPercentage(string guid);

        ExportState GetExportState(string guid);

        void CancelExport(string guid);
    }
}
