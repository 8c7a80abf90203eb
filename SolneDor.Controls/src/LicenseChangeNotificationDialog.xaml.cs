/*
 * Licence change notification window. It calls AddStyleResources on its Resources before
 * InitializeComponent loads the XAML.
 */
using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for LicenseChangeNotificationDialog.xaml
    /// </summary>
    public partial class LicenseChangeNotificationDialog : DefaultWindowBase
    {
        public LicenseChangeNotificationDialog()
        {
            Resources.AddStyleResources();
            InitializeComponent();
        }
    }
}
