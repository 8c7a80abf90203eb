/*
 * A WPF query panel with two checkable lists, one of cameras and one of users, each backed by
 * QueryPanelItemViewModel items. Four buttons share two click handlers. Each handler compares the
 * sender with the named buttons to pick a list, then sets IsChecked on every item of that list's
 * ItemsSource. SetViewModel makes the given view model the DataContext that the XAML bindings
 * resolve against.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using System.Collections.ObjectModel;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System.Windows.Controls.Primitives;
using SolneDor.Controls.ViewModels.ReportMode;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for CamUsageQueryPanel.xaml
    /// </summary>
    public partial class CamUsageQueryPanel : UserControl, QueryPanel
    {
        private CamUsageQueryPanelViewModel _viewModel;
        private Guid _installationIDproperty;

        #region Konstruktor
        public CamUsageQueryPanel()
        {
            ColorUpdater.RegisterUpdate(this);
      
            // Style resources are added before InitializeComponent, so they are already in the
            // dictionary when the XAML markup loads.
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

        #endregion

        #region Methods
        public void Init(Guid installationID)
        {
            throw new NotImplementedException();
        }

        public void ApplyConfig()
        {
            throw new NotImplementedException();
        }

        public void UpdateConfig()
        {
            throw new NotImplementedException();
        }

        public string ClearSelection
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        #region Events & Commands

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // A sender that matches neither button is ignored. The list's ItemsSource must be an
            // ObservableCollection<QueryPanelItemViewModel>: any other type makes the cast throw,
            // and a null source fails in the foreach.
            if (sender == BSelectAllCamsForUsage)
                ToggleItemStates(true, (ObservableCollection<QueryPanelItemViewModel>)LBoxCamsForUsage.ItemsSource);
            else if (sender == BSelectAllUsersForUsage)
                ToggleItemStates(true, (ObservableCollection<QueryPanelItemViewModel>)LBoxUsersForUsage.ItemsSource);
        }

        private void DeselectAll_Click(object sender, RoutedEventArgs e)
        {
            if (sender == BDeselectCamsForUsage)
                ToggleItemStates(false, (ObservableCollection<QueryPanelItemViewModel>)LBoxCamsForUsage.ItemsSource);
            else if (sender == BDeselectUsersForUsage)
                ToggleItemStates(false, (ObservableCollection<QueryPanelItemViewModel>)LBoxUsersForUsage.ItemsSource);

        }

        /// <summary>
        /// This sets each state rather than flipping it. With checkAll false, items that are
        /// checked, unchecked and checked all end up unchecked, and an empty collection changes
        /// nothing.
        /// </summary>
        private void ToggleItemStates(bool checkAll, ObservableCollection<QueryPanelItemViewModel> items)
        {
            foreach (QueryPanelItemViewModel item in items)
                item.IsChecked = checkAll;
        }
        #endregion

        public void SetViewModel(CamUsageQueryPanelViewModel vm)
        {
            _viewModel = vm;
            this.DataContext = vm;
        }
    }
}
