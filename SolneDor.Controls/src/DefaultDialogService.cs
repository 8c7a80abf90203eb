using System.Windows;
using SolneDor.Base;

namespace SolneDor.Controls
{
    /// <summary>
    /// Shows the dialogs through VmsDialogs, owned by its owner window.
    /// </summary>
    public class DefaultDialogService : IDialogService
    {
        public Window DefaultOwnerWindow => VmsDialogs.OwnerWindow;

        public bool? ShowDialog(Window window)
        {
            return VmsDialogs.ShowDialog(window);
        }

        public VmsDialogResult ShowInfo(string message, string description)
        {
            return VmsDialogs.ShowInfo(message, description);
        }

        public VmsDialogResult ShowWarning(string message, string description, Error error = null)
        {
            return VmsDialogs.ShowWarning(message, description, error);
        }

        public VmsDialogResult ShowError(string message, string description, Error error = null)
        {
            return VmsDialogs.ShowError(message, description, error);
        }

        public VmsDialogResult ShowQuestion(string message, string description, bool cancelAvailable)
        {
            return VmsDialogs.ShowQuestion(message, description, cancelAvailable);
        }

        public InputResult ShowInput(string message, string description, string defaultValue)
        {
            return VmsDialogs.ShowInput(message, description, defaultValue);
        }
    }
}
