/*
 * A user control that clears its fixed width and height at runtime so it sizes to its container,
 * while the designer keeps the markup size.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    public partial class TreeView : UserControl
    {
        public TreeView()
        {
            // Required to initialize variables
            InitializeComponent();
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                Width = double.NaN;
                Height = double.NaN;
            }
        }
    }
}
