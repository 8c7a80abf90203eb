using Lanratra.Export.Advanced.Contract.Processors.Interfaces;
using Lanratra.Media.Contract.Enums;
using System;
using System.Collections.Generic;

namespace Lanratra.Export.Advanced.Contract.Export.Interfaces
{
    /// <summary>
    /// Runs exports and hands back an exporter for each one added.
    /// </summary>
    public interface IExportManager : IDisposable
    {
        /// <summary>
        /// MJPEG is the encoder when the caller passes none.
        /// </summary>
        IExporter AddExport(IBasicExport export, AviEncoder encoder = AviEncoder.MJPEG);

        /// <summary>
        ///     Determines if all exports are completed.
        /// </summary>
        /// <returns> true if all exports are completed, otherwise false </returns>
        bool AllExportsCompleted();

        void CancelAllExports();

        /// <summary>
        /// Returns the image processors that apply to the given export's frames.
        /// </summary>
        List<IImageProcessor> GetImageProcessors(IBasicExport basicExport);
    }
}
