/*
 * Bundles the output filename, format and the list of cameras to export, requiring all three
 * before the settings can exist.
 */
using Lanratra.Media.Contract.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Export.Interfaces;

namespace SolneDor.Export
{
    public class ExportSettings : IExportSettings
    {
        public ExportSettings(string exportFilename, ExportFormat exportFormat, IList<IExportCameraSettings> exportCameraSettings)
        {
            this.ExportCameraSettings = exportCameraSettings ?? throw new ArgumentNullException(nameof(exportCameraSettings));

            if (!exportCameraSettings.Any())
                throw new ArgumentException("ExportCameraSettings are empty!");

            // NotSet counts as missing, so a format must be chosen explicitly.
            if (string.IsNullOrEmpty(exportFilename) || exportFormat == ExportFormat.NotSet)
                throw new ArgumentException("ExportParameters not set appropriately!");

            this.Filename = exportFilename;
            this.ExportFormat = exportFormat;
        }

        /// <summary>
        /// Settable after construction, so the non-empty rule is only enforced in the constructor.
        /// </summary>
        public IList<IExportCameraSettings> ExportCameraSettings { get; set; }

        public string Filename { get; }

        public ExportFormat ExportFormat { get; }

    }
}
