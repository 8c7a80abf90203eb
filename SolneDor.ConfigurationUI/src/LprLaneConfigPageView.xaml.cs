using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
	/// <summary>
	/// Interaction logic for LprLaneConfigPageView.xaml
	/// </summary>
	public partial class LprLaneConfigPageView : UserControl
	{
		public LprLaneConfigPageView()
		{
			// InitializeComponent must run first; named controls stay null until the XAML loads.
			this.InitializeComponent();
		}
    }
}
