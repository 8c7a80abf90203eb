using System.Threading.Tasks;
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
            // The change can wait on the configuration layers' saves, which go through the dispatcher, so it runs on
            // a task, as the client's other mode changes do.
            ChangeModeCommand = new RelayCommand(param => Task.Factory.StartNew(() => _displayModeManager.TrySetDisplayMode((DisplayMode)param)));
        }

        public DisplayMode CurrentDisplayMode => _displayModeManager.CurrentDisplayMode;

        /// <summary>Takes the DisplayMode to change to as its parameter.</summary>
        public ICommand ChangeModeCommand { get; private set; }
    }
}
