/*
 * Modal dialog that asks for a name and puts keyboard focus on the name box. OK, Cancel and Wizard
 * set DialogResult. Wizard also sets the public Wizard flag, so a caller that gets true can tell
 * it apart from OK.
 */
using System.Windows;
using System.Windows.Input;

namespace SolneDor.Controls
{
	/// <summary>
	/// Interaction logic for GetAlarmNameView.xaml
	/// </summary>
    public partial class GetAlarmNameView : Window
	{
	    public bool Wizard = false;
		public GetAlarmNameView()
		{
			InitializeComponent();
            TextBoxName.Focus();
		}

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                Cursor = Cursors.SizeAll;
                DragMove();
            }
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
                Cursor = Cursors.Arrow;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ButtonWizard_Click(object sender, RoutedEventArgs e)
        {
            // Set before DialogResult so the flag is already true when ShowDialog returns.
            Wizard = true;
            DialogResult = true;
        }

        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            // Closing this way leaves DialogResult unset, so ShowDialog returns false and Wizard
            // stays false.
            Close();
        }
    }
}
