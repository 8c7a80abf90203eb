using System;
using SolneDor.Controls;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Asks the current user of an installation for the password before the client logs off or closes, where the user's
    /// profile wants that: the password check, whose dialog result is true only for the right password.
    /// </summary>
    public class EnterPasswordForConfirmationWindow : PasswordCheckView
    {
        public EnterPasswordForConfirmationWindow(Guid installationID) : base(installationID)
        {
        }
    }
}
