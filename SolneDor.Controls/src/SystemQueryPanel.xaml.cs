/*
 * A WPF query panel that keeps its checked items in a SystemQueryPanelViewModel rather than in the
 * control. The select-all and deselect-all handlers only forward ID lists to the view model's
 * SetCheckedItemIDs. SetViewModel therefore has to run before either button is clicked; otherwise
 * _viewModel is null and the handler throws. Init only records the installation ID.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.Toolkit;
using SolneDor.Controls.ViewModels.ReportMode;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for SystemQueryPanel.xaml
    /// </summary>
    public partial class SystemQueryPanel : UserControl, QueryPanel
    {
        private SystemQueryPanelViewModel _viewModel;
        private Guid _installationIDproperty;

        #region Konstruktor
        public SystemQueryPanel()
        {
            ColorUpdater.RegisterUpdate(this);
      
            this.Resources.AddStyleResources();
      

            InitializeComponent();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the installation ID.
        /// </summary>
        /// <value>The installation ID.</value>
        public Guid InstallationID { get => _installationIDproperty; set => _installationIDproperty = value; }

        public void SetViewModel(SystemQueryPanelViewModel vm)
        {
            _viewModel = vm;
            // The view model becomes the DataContext that the XAML bindings resolve against.
            this.DataContext = _viewModel;
        }

        #endregion

        #region Methods
        public void Init(Guid installationID)
        {
            InstallationID = installationID;
        }

        /// <summary>
        /// Checks every item of the panel's list, so the query takes them all.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // ToList copies the IDs at click time, so the view model receives a fixed list instead
            // of a deferred query over PanelItemsBinding; for example, items with IDs A, B and C
            // give [A, B, C].
            _viewModel.SetCheckedItemIDs(_viewModel.PanelItemsBinding.Select(item => item.ID).ToList());
        }

        private void DeselectAll_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SetCheckedItemIDs(null);
        }

        public void ApplyConfig()
        {
            throw new NotImplementedException();
        }

        public void UpdateConfig()
        {
            throw new NotImplementedException();
        }

        #endregion

    }
}
