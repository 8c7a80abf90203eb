// Stand-in for the dialog contract of Lanratra's shared UI library (Lanratra.Shared.UI.Contract): the service
// through which the export designer shows its messages, which 061's ExportDialogServiceAdapter implements.
using System.Windows;
using Lanratra.Shared.UI.Contract.Dialogs.Enums;

namespace Lanratra.Shared.UI.Contract.Dialogs.Enums
{
    public enum DialogState
    {
        Information,
        Error,
        Question,
        QuestionWithCancel
    }

    public enum DialogResult
    {
        OK,
        Cancel,
        Yes,
        No
    }
}

namespace Lanratra.Shared.UI.Contract.Dialogs.Interfaces
{
    public interface IDialogService
    {
        DialogResult ShowMessage(DialogState state, string title, string text, Window owner = null);
    }
}
