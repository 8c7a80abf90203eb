/*
 * Backs a password change for the current user. The constructor reads the user's
 * ForceSecurePassword flag. ChangePassword first saves a changed flag, then sets the trimmed
 * password and the optional second password through the auth agent.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls.ViewModels
{
    public class PasswordChangeViewModel
    {
        private readonly IInstallationFacade _installation;

        public bool UseSecurePassword { get; set; }

        public bool UseSecurePasswordEnabled { get; set; }

        public bool UsePassword2 { get; set; }

        public string Password { get; set; }

        public string PasswordRepeat { get; set; }

        public string Password2 { get; set; }

        public string Password2Repeat { get; set; }

        public PasswordChangeViewModel(IInstallationFacade installation, bool enablePassword2)
        {
            _installation = installation;
            var currentUser = _installation.AuthAgent.GetUser(_installation.AuthAgent.CurrentUserID);
            UseSecurePassword = currentUser.ForceSecurePassword;
            // The secure-password option is editable only when the current user ID is 1001.
            UseSecurePasswordEnabled = installation.AuthAgent.CurrentUserID == 1001L;
            UsePassword2 = enablePassword2;
        }

        public Error ChangePassword()
        {
            // Null, empty or whitespace-only passwords stop here with error code -1, before
            // anything is saved.
            if (string.IsNullOrWhiteSpace(Password))
                return new Error(unchecked((ErrorCode)(-1)));
            // The flag is saved before the password, so a later password failure leaves the flag
            // change in place.
            var result = UpdateUserIfNeeded();
            if (result != Error.OK)
                return result;
            var password = Password.Trim();
            // Password2 may still be null when UsePassword2 is set.
            var password2 = UsePassword2 ? Password2?.Trim() : null;

            return _installation.AuthAgent.SetPasswordWithPlainPass(_installation.AuthAgent.CurrentUserID, password, password2, _installation.Salt, true, VmsTimeout.Default);
        }

        private Error UpdateUserIfNeeded()
        {
            // The user is fetched again rather than reused from the constructor, and
            // LastPassChange is stamped with the current time whenever the flag is saved.
            var currentUser = _installation.AuthAgent.GetUser(_installation.AuthAgent.CurrentUserID);
            if (currentUser.ForceSecurePassword != UseSecurePassword)
            {
                currentUser.ForceSecurePassword = UseSecurePassword;
                currentUser.LastPassChange = TimeConversion.NowAsLong;
                return _installation.EntityAgent.SetEntity(currentUser);
            }
            return Error.OK;
        }
    }
}
