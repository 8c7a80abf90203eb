using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// The ViewModel of the <see cref="EntityTreeView"/>.
    /// </summary>
    public class EntityTreeViewModel : ObservableObject, IDisposable
    {
        /// <summary>
        /// Gets or sets the selected entry.
        /// </summary>
        /// <value>
        /// The selected entry.
        /// </value>
        public EntityTreeNodeViewModel SelectedEntry
        {
            get { return _selectedEntry; }
            set
            {
                // Set returns false when the value is unchanged, so OnSelectedChanged runs only on
                // a real change.
                if (Set(ref _selectedEntry, value))
                {
                    OnSelectedChanged();
                }
            }
        }

        /// <summary>
        /// Called when [selected changed].
        /// </summary>
        protected virtual void OnSelectedChanged() { }

        /// <summary>
        /// Gets the roots.
        /// </summary>
        /// <value>
        /// The roots.
        /// </value>
        public ObservableCollection<EntityTreeNodeViewModel> Roots { get; private set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityTreeViewModel"/> class.
        /// </summary>
        public EntityTreeViewModel(bool offlineMode = false)
        {
            OfflineMode = offlineMode;

            Roots = new ObservableCollection<EntityTreeNodeViewModel>();
            // Subscribing before listing the current installations keeps one that connects in
            // between from being missed, though it may then be reported twice, so
            // InstallationAdded overrides should tolerate duplicates.
            InstallationManager.GetInstance().ConnectionStateChanged += ConnectionStateChanged;
            foreach (Guid installationID in InstallationManager.GetInstance().GetInstallationIDs())
            {
                // This runs a virtual method from the base constructor, so a derived override
                // executes before the derived constructor body and its own fields are set.
                InstallationAdded(installationID);
            }
            // Mouse handlers use _clickEmulator, so they must not run before the constructor
            // completes.
            _clickEmulator = new MouseClickEmulator();
        }
        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public virtual void Dispose()
        {
            // Unsubscribing from the singleton manager is needed; otherwise it keeps this view
            // model alive and keeps calling it after disposal.
            InstallationManager.GetInstance().ConnectionStateChanged -= ConnectionStateChanged;
            foreach (EntityTreeNodeViewModel root in Roots)
            {
                root.Dispose();
            }
            // Roots are disposed before clearing so no node is dropped while still holding
            // resources.
            Roots.Clear();
        }

        /// <summary>
        /// Creates the entity tree node view model.
        /// </summary>
        /// <returns></returns>
        protected virtual EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new EntityTreeNodeViewModel();
        }
        /// <summary>
        /// Connections the state changed.
        /// </summary>
        /// <param name="installationID">The installationID.</param>
        /// <param name="newState">The new state.</param>
        private void ConnectionStateChanged(Guid installationID, ConnectionState newState)
        {
            // States not listed here are ignored.
            switch (newState)
            {
                case ConnectionState.Connected:
                    InstallationAdded(installationID);
                    break;
                case ConnectionState.Disconnected:
                    InstallationDisconnected(installationID);
                    break;
                case ConnectionState.Reconnected:
                    InstallationReconnected(installationID);
                    break;
                case ConnectionState.Removed:
                    InstallationRemoved(installationID);
                    break;
            }
        }
        /// <summary>
        /// Called when an installation has been added.
        /// </summary>
        /// <param name="installationID">The installationID.</param>
        protected virtual void InstallationAdded(Guid installationID)
        {
            //Nothing to do
        }
        /// <summary>
        /// Called when an installation has been disconnected.
        /// </summary>
        /// <param name="installationID">The installationID.</param>
        protected virtual void InstallationDisconnected(Guid installationID)
        {
            //Nothing to do
        }
        /// <summary>
        /// Called when an installation has been reconnected.
        /// </summary>
        /// <param name="installationID">The installationID.</param>
        protected virtual void InstallationReconnected(Guid installationID)
        {
            //Nothing to do
        }
        /// <summary>
        /// Called when an installation has been removed.
        /// </summary>
        /// <param name="installationID">The installationID.</param>
        protected virtual void InstallationRemoved(Guid installationID)
        {
            //Nothing to do
        }

        #region OfflineMode 
        protected bool OfflineMode;


        #endregion

        #region Single and Double Click
        private EntityTreeNodeViewModel _selectedEntry = null;
        private MouseClickEmulator _clickEmulator = null;
        /// <summary>
        /// Called when [mouse up].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse down starts a candidate click and the emulator decides on mouse up whether
            // it was one, so a drag does not toggle a node.
            if (_clickEmulator.IsClick(e))
            {
                OnMouseClick();
            }
        }
        /// <summary>
        /// Called when [mouse down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            _clickEmulator.Down(e);
        }


        /// <summary>
        /// Called when [mouse click].
        /// </summary>
        protected virtual void OnMouseClick()
        {
            EntityTreeNodeViewModel selectedNode = this.FindSelectedNode();
            if (selectedNode != null)
            {
                // Toggles expansion on a single click; a node with no loaded children is always
                // set to collapsed.
                selectedNode.IsExpanded = selectedNode.Nodes.Count > 0 && !selectedNode.IsExpanded;
            }
        }
        #endregion
    }
}
