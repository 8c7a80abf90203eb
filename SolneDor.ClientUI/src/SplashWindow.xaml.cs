/*
 * Backs the login splash window around a LoginWindowViewmodel, which setting Viewmodel makes the
 * DataContext. Each DataContext change hooks the model's SelectedEntry notifications, so the
 * password box, which cannot be bound, is refilled from the selected entry, and typing writes back
 * to that entry. The configuration button opens a modal LoginWindow on the same DataContext, so
 * its edits reach the same model. The close button reports a user cancel through LoginFinished.
 */
using System.Windows;
using System.Windows.Input;
using SolneDor.ClientUI.ViewModels;
using SolneDor.Controls;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => OnDataContextChanged();
            ColorUpdater.RegisterUpdate(this);
        }

        private void OnDataContextChanged()
        {
            // The password box shows the selected entry's password (a stored one, or the next installation's in a
            // multi-installation login); what the user types there is the entry's password, which the login takes.
            if (DataContext is LoginWindowViewmodel viewModel)
            {
                viewModel.PropertyChanged += (s, e) =>
                {
                    // Only a change of selection refills the box, so other property changes leave
                    // what the user typed.
                    if (e.PropertyName == nameof(LoginWindowViewmodel.SelectedEntry)) ShowPassword();
                };
                ShowPassword();
            }
            // Focus moves to Userbox after every DataContext change, whether or not the new
            // context is a view model.
            Userbox.Focus();
        }

        private void ShowPassword()
        {
            // Gives an empty box when there is no view model, no selected entry or no stored
            // password.
            Passwordbox.Password = (DataContext as LoginWindowViewmodel)?.SelectedEntry?.Pass ?? string.Empty;
        }

        private void Passwordbox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var entry = (DataContext as LoginWindowViewmodel)?.SelectedEntry;
            if (entry != null)
            {
                // Setting Password in ShowPassword also raises this event, which writes the same
                // value back to the entry.
                entry.Pass = Passwordbox.Password;
            }
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.SizeAll;
                this.DragMove();
            }
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.Arrow;
            }
        }
        private LoginWindowViewmodel _viewModelProperty;
        public LoginWindowViewmodel Viewmodel
        {
            get { return _viewModelProperty; }
            set
            {
                _viewModelProperty = value;
                // The DataContext is set for the ItemsSource
                this.DataContext = _viewModelProperty;
            }
        }

        private void Configuration_button_Click(object sender, RoutedEventArgs e)
        {
            new LoginWindow()
            {
                DataContext = this.DataContext,
                Owner = this
                }.ShowDialog();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (DialogResult != null) 
            {
                DialogResult = false;
            }

            // The cancel reaches the model as a failed MethodResult carrying ErrorCode.UserCancel,
            // not only through the window's dialog result.
            if (this.DataContext is LoginWindowViewmodel)
            {
              (this.DataContext as LoginWindowViewmodel).LoginFinished.Invoke(new Base.MethodResult<System.Guid>(new Base.Error(Base.ErrorCode.UserCancel)),false);
            }
            
        }
    }
}
