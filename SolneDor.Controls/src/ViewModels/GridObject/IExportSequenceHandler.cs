using System;

namespace SolneDor.Controls.ViewModels.GridObject
{
    /// <summary>
    /// View model with media range to change.
    /// </summary>
    public interface IExportSequenceHandler
    {
        /// <summary>
        /// Carries the new toggle state whenever SetExportRange switches the export range on or
        /// off.
        /// </summary>
        event Action<bool> ExportRangeChanged;

        /// <summary>
        /// Activate or deactivate the archive range last shown to ExportDriver.
        /// </summary>
        /// <param name="toggled">switch on or off</param>
        void SetExportRange(bool toggled);
    }
}
