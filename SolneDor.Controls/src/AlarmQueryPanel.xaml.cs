/*
 * A user control that registers itself with ColorUpdater, adds style resources, loads its markup,
 * and accepts a QueryPanelViewModel that it keeps in a field and also sets as its binding
 * DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for AlarmQueryPanel.xaml
    /// </summary>
    public partial class AlarmQueryPanel : UserControl
    {
        private QueryPanelViewModel _viewModel;
        private Guid _installationIDproperty;
        public Guid InstallationID
        {
            get { return this._installationIDproperty; }
            set { this._installationIDproperty = value; }
        }

        public AlarmQueryPanel()
        {
            ColorUpdater.RegisterUpdate(this);
            // The style resources are added before InitializeComponent, so they are already in the
            // control's resources when the markup loads.
            this.Resources.AddStyleResources();
            InitializeComponent();
        }

        public void SetViewModel(QueryPanelViewModel vm)
        {
            _viewModel = vm;
            this.DataContext = vm;
        }
    }

}
