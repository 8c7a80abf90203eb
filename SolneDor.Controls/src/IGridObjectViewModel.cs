using System;

namespace SolneDor.Controls
{
    /// <summary>
    /// What a page that shows a single tile (a map in the configuration) needs of it.
    /// </summary>
    public interface IGridObjectViewModel : IDisposable
    {
        bool IsSelected { get; set; }

        bool ColorizeBorders { get; set; }

        string GeneratedAutomationID { get; set; }
    }
}
