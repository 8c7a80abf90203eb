/*
 * Code-behind for a user control whose only work is loading its XAML-defined content when
 * constructed.
 */
using System.Windows.Controls;

namespace SolneDor.Controls.GridObjects
{
    /// <summary>
    /// Interaction logic for ArchivePanelWindow.xaml
    /// </summary>
    public partial class ArchivePanelWindow : UserControl
    {
        #region Constructors

        public ArchivePanelWindow()
        {
            InitializeComponent();
        }

        #endregion

    }
}
