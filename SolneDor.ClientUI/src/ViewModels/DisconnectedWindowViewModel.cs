/*
 * Holds the bindable state of a disconnection window, plus a command that hands reconnect requests
 * to a method supplied by the caller.
 */
using System;
using System.Windows;
using System.Windows.Input;

using SolneDor.Base;

namespace SolneDor.ClientUI.ViewModels
{
    /// <summary>
    /// Count, LastLogin, SecondsTillNextLogin and DisconnectedAt are registered without metadata,
    /// so they start at 0, default(DateTime), 0 and null. Nothing in this class updates them, so
    /// any change comes from the owner of the instance, on the thread that created it as
    /// DependencyObject requires.
    /// </summary>
    public class DisconnectedWindowViewModel : DependencyObject
    {
        #region Members
        public ICommand TryReconnectCommand { get; protected set; }
        #endregion

        #region Properties
        #region Count
        public static readonly DependencyProperty CountProperty = DependencyProperty.Register("Count", typeof(int), typeof(DisconnectedWindowViewModel));
        public int Count
        {
            get { return (int)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }
        #endregion
        #region LastLogin
        public static readonly DependencyProperty LastLoginProperty = DependencyProperty.Register("LastLogin", typeof(System.DateTime), typeof(DisconnectedWindowViewModel));
        public System.DateTime LastLogin
        {
            get { return (DateTime)GetValue(LastLoginProperty); }
            set { SetValue(LastLoginProperty, value); }
        }
        #endregion
        #region SecondsTillNextLogin
        public static readonly DependencyProperty SecondsTillNextLoginProperty = DependencyProperty.Register("SecondsTillNextLogin", typeof(int), typeof(DisconnectedWindowViewModel));
        public int SecondsTillNextLogin
        {
            get { return (int)GetValue(SecondsTillNextLoginProperty); }
            set { SetValue(SecondsTillNextLoginProperty, value); }
        }
        #endregion
        #region DisconnectedAt
        /// <summary>
        /// DisconnectedAt is held as a preformatted string, unlike LastLogin, so any formatting
        /// happens before it is set.
        /// </summary>
        public static readonly DependencyProperty DisconnectedAtProperty = DependencyProperty.Register("DisconnectedAt", typeof(string), typeof(DisconnectedWindowViewModel));
        public string DisconnectedAt
        {
            get { return (string)GetValue(DisconnectedAtProperty); }
            set { SetValue(DisconnectedAtProperty, value); }
        }
        #endregion
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DisconnectedWindowViewModel"/> class.
        /// </summary>
        public DisconnectedWindowViewModel(Action<object> tryReconnectMethod)
        {
            // The command's parameter is forwarded to tryReconnectMethod as given.
            TryReconnectCommand = new RelayCommand(tryReconnectMethod);
        }
    }
}
