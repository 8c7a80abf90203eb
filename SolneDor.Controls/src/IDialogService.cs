using System.Windows;
using SolneDor.Base;

namespace SolneDor.Controls
{
    /// <summary>
    /// The client's dialogs as the view models show them; DefaultDialogService shows them through
    /// VmsDialogs.
    /// </summary>
    public interface IDialogService
    {
        Window DefaultOwnerWindow { get; }

        bool? ShowDialog(Window window);

        VmsDialogResult ShowInfo(string message, string description);

        VmsDialogResult ShowWarning(string message, string description, Error error = null);

        VmsDialogResult ShowError(string message, string description, Error error = null);

        VmsDialogResult ShowQuestion(string message, string description, bool cancelAvailable);

        InputResult ShowInput(string message, string description, string defaultValue);
    }
}
