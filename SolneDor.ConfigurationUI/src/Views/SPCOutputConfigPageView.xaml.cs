using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The page ConfigPageFactory shows for its view model (the DataContext).
    /// </summary>
    public partial class SPCOutputConfigPageView : UserControl
    {
        public SPCOutputConfigPageView()
        {
            InitializeComponent();
        }
    }
}
