using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interaction logic for VideowallScreenConfigPageView.xaml
    /// </summary>
    public partial class VideowallScreenConfigPageView : UserControl
    {
        public VideowallScreenConfigPageView()
        {
            InitializeComponent();
        }
    }
}
