/*
 * Code-behind for the export settings panel, which merges the shared styles before it loads its
 * markup.
 */
using System.Windows.Controls;

namespace SolneDor.Controls.Export
{
    public partial class ExportConfiguration
    {
        public ExportConfiguration()
        {
            // Styles are merged before InitializeComponent so the markup loaded there can resolve
            // them.
            this.Resources.AddStyleResources();
            InitializeComponent();
        }
    }
}
