using System.Windows;
using System.Windows.Input;
using SolneDor.Controls.ViewModels;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// The client's main window, for ApplicationViewModel's main window view model; App creates and shows it after the
    /// login, and its closing ends the client (App.OnMainWindowClosing).
    /// </summary>
    public partial class VmsMainWindow : Window
    {
        public VmsMainWindow()
        {
            InitializeComponent();
        }

        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            (DataContext as VmsWindowViewModel)?.OnKeyPressDown(e);
        }

        private void MainWindow_KeyUp(object sender, KeyEventArgs e)
        {
            (DataContext as VmsWindowViewModel)?.OnKeyPressUp(sender, e);
        }
    }
}
