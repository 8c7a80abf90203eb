/*
 * TableView subclass that loads its XAML in the default constructor; the master-detail constructor
 * forwards its arguments to the base.
 */
using DevExpress.Xpf.Grid;

namespace SolneDor.Controls.GridControl
{
    /// <summary>
    /// Interaction logic for SimpleTableView.xaml
    /// </summary>
    public partial class SimpleTableView : TableView
    {
        public SimpleTableView()
        {
            InitializeComponent();
        }

        public SimpleTableView(MasterNodeContainer masterRootNode, MasterRowsContainer masterRootDataItem, DataControlDetailDescriptor detailDescriptor)
            : base(masterRootNode, masterRootDataItem, detailDescriptor)
        {
        }
    }
}
