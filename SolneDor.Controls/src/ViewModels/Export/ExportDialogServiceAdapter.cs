/*
 * Lets code that expects the export library's dialog interface use the application's own dialog
 * service. ShowMessage picks an info, error or question dialog from the requested state.
 * ConvertDialogResult then maps the answer back, name for name, to the library's DialogResult.
 * Only the message text is passed on; the title and owner window are not.
 */
using Lanratra.Shared.UI.Contract.Dialogs.Enums;
using SolneDor.Base;
using System;
using System.Windows;
using IVmsDialogService = Lanratra.Shared.UI.Contract.Dialogs.Interfaces.IDialogService;

namespace SolneDor.Controls.ViewModels.Export
{
    public class ExportDialogServiceAdapter : IVmsDialogService
    {
        private readonly IDialogService _dialogService;

        public ExportDialogServiceAdapter(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        public DialogResult ShowMessage(DialogState state, string title, string text, Window owner = null)
        {
            // Each supported state maps to exactly one dialog call. Any other state throws
            // NotImplementedException.
            switch (state)
            {
                case DialogState.Information:
                    return ConvertDialogResult(_dialogService.ShowInfo(text, string.Empty));
                case DialogState.Error:
                    // Every error shown through this adapter carries the same
                    // ErrorCode.FailedToCreateServiceData, whatever the actual cause.
                    return ConvertDialogResult(_dialogService.ShowError(text, string.Empty, new Error(ErrorCode.FailedToCreateServiceData)));
                case DialogState.Question:
                    // The two question states differ only in the last argument: false here, true
                    // for QuestionWithCancel.
                    return ConvertDialogResult(_dialogService.ShowQuestion(text, string.Empty, false));
                case DialogState.QuestionWithCancel:
                    return ConvertDialogResult(_dialogService.ShowQuestion(text, string.Empty, true));
                default:
                    throw new NotImplementedException();
            }
        }

        private DialogResult ConvertDialogResult(VmsDialogResult result)
        {
            // Yes, No, Cancel and OK map one to one. Any other result value throws
            // NotImplementedException.
            switch (result)
            {
                case VmsDialogResult.Yes:
                    return DialogResult.Yes;
                case VmsDialogResult.No:
                    return DialogResult.No;
                case VmsDialogResult.Cancel:
                    return DialogResult.Cancel;
                case VmsDialogResult.OK:
                    return DialogResult.OK;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
