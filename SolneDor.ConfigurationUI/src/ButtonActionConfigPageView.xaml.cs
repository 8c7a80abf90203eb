using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
	/// <summary>
	/// Interaction logic for ButtonActionConfigPageView.xaml
	/// </summary>
	public partial class ButtonActionConfigPageView : UserControl
	{
		public ButtonActionConfigPageView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Only OK writes ProgramName; cancelling keeps the old value. DataContext must be a
		/// ButtonActionConfigPageViewModel or the cast throws.
		/// </summary>
		private void SelectProgramName_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
			if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				((ButtonActionConfigPageViewModel)DataContext).ProgramName = openFileDialog.FileName;
			}
		}

		/// <summary>
		/// A password box can't be bound: its text goes to the view model as it is typed. Untouched, the box leaves the
		/// stored password as it is.
		/// </summary>
		private void UrlPassword_PasswordChanged(object sender, RoutedEventArgs e)
		{
			((ButtonActionConfigPageViewModel)DataContext).UrlPassword = UrlPasswordBox.Password;
		}
	}
}
