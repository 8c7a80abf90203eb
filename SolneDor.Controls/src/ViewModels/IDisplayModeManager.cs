using SolneDor.Base;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// The client's display mode as the mode buttons see it: the mode shown, and a change that the
    /// client may refuse (mode not licensed, configuration not left, comment not given).
    /// </summary>
    public interface IDisplayModeManager
    {
        DisplayMode CurrentDisplayMode { get; }

        bool TrySetDisplayMode(DisplayMode newMode);
    }
}
