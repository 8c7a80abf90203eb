/*
 * Code-behind for the record-on-motion user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace SolneDor.Controls
{
    public partial class RecordOnMotion : UserControl
    {
        public RecordOnMotion()
        {
            this.InitializeComponent();
        }
    }
}
