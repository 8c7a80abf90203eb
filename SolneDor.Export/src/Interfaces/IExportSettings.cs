using System.Collections.Generic;
using Lanratra.Media.Contract.Enums;

namespace SolneDor.Export.Interfaces
{
    /// <summary>
    /// The target file and the camera ranges of an export, exported in list order.
    /// </summary>
    public interface IExportSettings
    {
        IList<IExportCameraSettings> ExportCameraSettings { get; set; }
        string Filename { get; }
        ExportFormat ExportFormat { get; }
    }
}
