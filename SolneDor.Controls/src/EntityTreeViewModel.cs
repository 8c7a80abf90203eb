/*
 * Base view model for a tree of entities grouped by installation. It holds the root nodes and the
 * selected node as a dependency property, and it turns InstallationManager connection events into
 * virtual hooks that derived trees override to build and update their roots. The constructor
 * subscribes to connection changes and replays InstallationAdded for the installations already
 * known; Dispose unsubscribes and disposes the roots. Mouse down and up events from the view are
 * paired by a click emulator, and a recognised click toggles the expansion of the selected node.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace SolneDor.Controls
{
    public class EntityTreeViewModel:DependencyObject,IDisposable
    {
        /// <summary>
        /// Receives each mouse-down through Down and decides on each mouse-up through IsClick
        /// whether the pair counts as a click.
        /// </summary>
        private MouseClickEmulator ClickEmulator;

        /// <summary>
        /// handling of selected entity
        /// </summary>

        //------------------------------------------------------------------------
        public EntityTreeNodeViewModel SelectedEntry 
        { 
            get 
            { 
                // Called off the UI thread, the getter re-enters itself synchronously through the
                // dispatcher, where CheckAccess then holds and the value is read.
                if(!CheckAccess()) 
                { 
                    return Dispatcher.Invoke(() => {
                        return SelectedEntry;
                    }); 
                } 
                return (EntityTreeNodeViewModel)GetValue(SelectedEntryProperty); 
            }
            // The setter marshals the same way and returns after the dispatched set, so SetValue
            // and the change callback run on the dispatcher thread.
            set { if(!CheckAccess()) { Dispatcher.Invoke(() => { SelectedEntry = value; }); return; }SetValue(SelectedEntryProperty, value); }
        }

        public static readonly DependencyProperty SelectedEntryProperty = DependencyProperty.Register("SelectedEntry", typeof(EntityTreeNodeViewModel), typeof(EntityTreeViewModel), new UIPropertyMetadata(null, OnSelectedChanged));

        private static void OnSelectedChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Forwards the property change to the virtual hook so derived classes can react
            // without registering their own metadata.
            EntityTreeViewModel pi = source as EntityTreeViewModel;
            if (pi != null)
                pi.OnSelectedChanged();
        }
        protected virtual void OnSelectedChanged()
        {
        }


        /// <summary>
        /// handling if roots
        /// </summary>

        //------------------------------------------------------------------------
        public ObservableCollection<EntityTreeNodeViewModel> Roots { get; private set; }


        //------------------------------------------------------------------------
        public EntityTreeViewModel()
        {
            Roots = new ObservableCollection<EntityTreeNodeViewModel>();

            //Listen for new/lost installations and update our list accordingly
            InstallationManager.GetInstance().ConnectionStateChanged += ConnectionStateChanged;
            // Subscribing before listing the existing installations lets derived classes receive
            // both the installations present now and those that connect later. These
            // InstallationAdded calls run from the base constructor, so an override runs before
            // the body of the derived constructor.
            ICollection<Guid> installationIDs = InstallationManager.GetInstance().GetInstallationIDs();
            foreach (Guid installationID in installationIDs)
            {
                InstallationAdded(installationID);
            }


            ClickEmulator = new MouseClickEmulator();

        }

        //------------------------------------------------------------------------
        public virtual void Dispose()
        {
            // Dispose detaches from ConnectionStateChanged, so the manager no longer holds a
            // reference to this tree afterwards.
            InstallationManager.GetInstance().ConnectionStateChanged -= ConnectionStateChanged;
            foreach(var root in Roots)
            {
                // Each root is disposed before Roots is cleared.
                root.Dispose();
            }

            Roots.Clear();
        }

        //------------------------------------------------------------------------
        protected virtual EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            // Factory for root nodes; ExtendedEntityTreeViewModel overrides it to return its own
            // node type.
            return new EntityTreeNodeViewModel();
        }

        //------------------------------------------------------------------------
        private void ConnectionStateChanged(Guid installationID, ConnectionState newState)
        {
            // Each of the four handled states maps to one virtual hook; any other state is
            // ignored.
            if (newState == ConnectionState.Connected)
            {
                InstallationAdded(installationID);
            }
            else if (newState == ConnectionState.Disconnected)
            {
                InstallationDisconnected(installationID);
            }
            else if (newState == ConnectionState.Reconnected)
            {
                InstallationReconnected(installationID);
            }
            else if (newState == ConnectionState.Removed)
            {
                InstallationRemoved(installationID);

            }
        }

        //------------------------------------------------------------------------
        protected virtual void InstallationAdded(Guid installationID)
        {
            //Override this function to show the installation in the derivates
        }

        //------------------------------------------------------------------------
        protected virtual void InstallationDisconnected(Guid installationID)
        {
            //Override this function to show  the installation in a disconnected state
        }

        //------------------------------------------------------------------------
        protected virtual void InstallationReconnected(Guid installationID)
        {
            //Override this function to show that the installation is available again
        }

        //------------------------------------------------------------------------
        protected virtual void InstallationRemoved(Guid installationID)
        {
            //Override this function to remove the installation from the view
        }

        //------------------------------------------------------------------------
        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (ClickEmulator.IsClick(e))
            {
                OnMouseClick();
            }
        }

        //------------------------------------------------------------------------
        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            ClickEmulator.Down(e);
        }

        //------------------------------------------------------------------------
        protected virtual void OnMouseClick()
        {
            var selectedNode = this.FindSelectedNode();
            if (selectedNode != null)
            {
                // A node without children always ends up collapsed; otherwise the flag flips, so
                // an expanded node with three children collapses and a collapsed one expands.
                selectedNode.IsExpanded = selectedNode.Nodes.Count > 0 && !selectedNode.IsExpanded;
            }
        }
    }
}
