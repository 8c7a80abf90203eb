using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
	/// <summary>
	/// Interaction logic for LPRGlobalSettingsConfigPageView.xaml
	/// </summary>
	public partial class LPRGlobalSettingsConfigPageView : UserControl
	{
		public LPRGlobalSettingsConfigPageView()
		{
			// InitializeComponent must run first; named controls stay null until the XAML loads.
			this.InitializeComponent();
		}
	}
}
