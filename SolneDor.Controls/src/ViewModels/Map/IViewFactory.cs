using System.Windows.Controls;

namespace SolneDor.Controls.ViewModels.Map
{
    /// <summary>
    /// Builds the map view for the current mode.
    /// </summary>
    public interface IViewFactory
    {
        /// <summary>
        /// Creates a new view for the edit mode
        /// </summary>
        Control CreateConfigModeView();

        Control CreateUserModeView();
    }
}
