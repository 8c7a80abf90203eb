/*
 * Checks a backup password pair. For the first check that fails, it shows a warning through the
 * dialog service, and it returns whether the input is acceptable.
 */
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels
{
    public class SetBackupPasswordViewModel : ObservableObject
    {
        private readonly IDialogService _dialogService;

        /// <summary>
        /// The parameterless constructor uses DefaultDialogService; the other constructor lets a
        /// different service be supplied.
        /// </summary>
        public SetBackupPasswordViewModel() : this(new DefaultDialogService())
        {
        }

        public SetBackupPasswordViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        public string Password { get; set; }

        public string PasswordRepeat { get; set; }

        public bool CheckInput()
        {
            if (string.IsNullOrEmpty(Password))
            {
                _dialogService.ShowWarning(Resource1.RE_BackupPassEmpty, "", Error.Unknown);
                return false;
            }

            // Only the empty check runs before this, so Password is non-null here; any double
            // quote is rejected.
            if (Password.Contains("\""))
            {
                _dialogService.ShowWarning(Resource1.PasswordCheck_Validation_InvalidPassword, "", Error.Unknown);
                return false;
            }

            // The comparison is case-sensitive, and a null PasswordRepeat counts as a mismatch.
            if (!Password.Equals(PasswordRepeat))
            {
                _dialogService.ShowWarning(Resource1.Common_PasswordsNotEqual, "", Error.Unknown);
                return false;
            }

            return true;
        }
    }
}
