/*
 * A WPF query panel like the system panel, but typed to the base QueryPanelViewModel, so it
 * accepts that class or any class derived from it. Checked items live in the view model, and the
 * buttons only forward ID lists through SetCheckedItemIDs, which needs SetViewModel to have run
 * first.
 */
using SolneDor.Controls.ViewModels.ReportMode;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for UserQueryPanel.xaml
    /// </summary>
    public partial class UserQueryPanel : UserControl, QueryPanel
    {
        private QueryPanelViewModel _viewModel;
        private Guid _installationIDproperty;

        #region Properties

        /// <summary>
        /// Gets or sets the installation ID.
        /// </summary>
        /// <value>The installation ID.</value>
        public Guid InstallationID { get => _installationIDproperty; set => _installationIDproperty = value; }

        #endregion

        #region Konstruktor

        public UserQueryPanel()
        {
            ColorUpdater.RegisterUpdate(this);

            this.Resources.AddStyleResources();

            InitializeComponent();
        }

        #endregion

        #region Methods

        public void Init(Guid installationID)
        {
            InstallationID = installationID;
        }

        public void SetViewModel(QueryPanelViewModel vm)
        {
            _viewModel = vm;
            // The view model becomes the DataContext that the XAML bindings resolve against.
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// Checks every item of the panel's list, so the query takes them all.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // The IDs are copied into a list when the button is clicked, not handed over as a
            // deferred query over PanelItemsBinding.
            _viewModel.SetCheckedItemIDs(_viewModel.PanelItemsBinding.Select(item => item.ID).ToList());
        }

        private void DeselectAll_Click(object sender, RoutedEventArgs e)
        {
            // Deselect-all passes null here, where select-all passes a full ID list.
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
