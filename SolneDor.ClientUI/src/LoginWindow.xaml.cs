using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.ClientUI.ViewModels;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Interaktionslogik für LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : Window
    {
        private LoginWindowViewmodel _viewModelProperty;

        public LoginWindow()
        {
            this.InitializeComponent();
        }

        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, but PreviewMouseDown is raised for every
            // button.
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

        public LoginWindowViewmodel Viewmodel
        {
            get { return _viewModelProperty; }
            set
            {
                // Setting the view model also makes it the DataContext, so bindings follow it;
                // setting DataContext directly leaves this field unchanged.
                _viewModelProperty = value;
                // The DataContext is set for the ItemsSource
                this.DataContext = _viewModelProperty;
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        
            this.DialogResult = true;
        }

        /// <summary>
        /// A password box can't be bound: it shows the chosen entry's second password (its data context).
        /// </summary>
        private void Password2_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((PasswordBox)sender).Password = (e.NewValue as LoginEntryViewModel)?.Pass2 ?? string.Empty;
        }

        /// <summary>
        /// The second password typed goes to the chosen entry, whose change the view model follows (OnPassword2Changed).
        /// </summary>
        private void Password2_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (((PasswordBox)sender).DataContext is LoginEntryViewModel entry)
            {
                entry.Pass2 = ((PasswordBox)sender).Password;
            }
        }

        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // After a choice in the combo box, keyboard input moves on to the user name box.
            Userbox.Focus();
        }
    }
}
