/*
 * Extends the name dialog model with a password and its repetition, so that OK is enabled only
 * when the base name check passes and both password fields match.
 */
using System;
using System.Windows;
using SolneDor.Controls.ViewModels;

namespace SolneDor.Controls
{
    public class GetNameAndPasswordViewModel : GetNameViewModel
    {
        /// <summary>
        /// Registering with the base class's OnPropertyChanged makes every edit recompute
        /// ButtonOKEnabled through the overridden check below.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(GetNameAndPasswordViewModel), new UIPropertyMetadata(string.Empty, OnPropertyChanged));
        public string Password
        {
            get
            {
                return (string)GetValue(PasswordProperty);
            }
            set
            {
                SetValue(PasswordProperty, value);
            }
        }

        public static readonly DependencyProperty PasswordRepeatedProperty = DependencyProperty.Register("PasswordRepeated", typeof(string), typeof(GetNameAndPasswordViewModel), new UIPropertyMetadata(string.Empty, OnPropertyChanged));
        public string PasswordRepeated
        {
            get
            {
                return (string)GetValue(PasswordRepeatedProperty);
            }
            set
            {
                SetValue(PasswordRepeatedProperty, value);
            }
        }

        /// <summary>
        /// Requires the base result (a non-blank Name), a non-blank Password, and an exact ordinal
        /// match with PasswordRepeated. For example, "abc" against "ABC" leaves OK disabled.
        /// </summary>
        protected override bool CalculateButtonOKEnabled()
        {
            var passwordValid = base.CalculateButtonOKEnabled();
            var nameValid = !string.IsNullOrWhiteSpace(Password);
            var allPasswordsEqual = string.Equals(Password, PasswordRepeated, StringComparison.Ordinal);
            return passwordValid && nameValid && allPasswordsEqual;
        }
    }
}
