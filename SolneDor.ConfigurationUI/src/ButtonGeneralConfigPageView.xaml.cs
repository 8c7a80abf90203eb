using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
	/// <summary>
	/// Interaction logic for ButtonGeneralConfigPageView.xaml
	/// </summary>
	public partial class ButtonGeneralConfigPageView : UserControl
	{
		/// <summary>
		/// Only loads the XAML; this page has no code-behind logic.
		/// </summary>
		public ButtonGeneralConfigPageView()
		{
			InitializeComponent();
		}
	}
}
