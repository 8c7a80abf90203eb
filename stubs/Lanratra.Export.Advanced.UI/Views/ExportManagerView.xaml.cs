// Stand-in for the export manager window of Lanratra's export designer; see ExportManagerView.xaml.
using System.Windows;
using Lanratra.Export.Advanced.UI.ViewModels;

namespace Lanratra.Export.Advanced.UI.Views
{
    public partial class ExportManagerView : Window
    {
        public ExportManagerView(ExportManagerViewModel exportManagerViewModel)
        {
            DataContext = exportManagerViewModel;
            InitializeComponent();
        }
    }
}
