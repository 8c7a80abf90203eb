using System.Windows.Input;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// What the main window's mode buttons (live, archive, report, configuration, LPR) bind to:
    /// the mode shown and the command that asks the client to change to the button's mode.
    /// </summary>
    public class ModeButtonsProperties
    {
        private readonly IDisplayModeManager _displayModeManager;

        public ModeButtonsProperties(IDisplayModeManager displayModeManager)
        {
            _displayModeManager = displayModeManager;
            ChangeModeCommand = new RelayCommand(param => _displayModeManager.TrySetDisplayMode((DisplayMode)param));
        }

        public DisplayMode CurrentDisplayMode => _displayModeManager.CurrentDisplayMode;

        /// <summary>Takes the DisplayMode to change to as its parameter.</summary>
        public ICommand ChangeModeCommand { get; private set; }
    }
}
