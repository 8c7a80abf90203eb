using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// The header row above a side window's grid-layer tabs in configuration mode; it shows what its content is given.
    /// </summary>
    public class GridLayerTabsControlConfigHeader : ContentControl
    {
    }
}
