/*
 * Backs the general page for an SPC device. UpdateViewModel copies the layer entity, cast to
 * SPCDevice, into dependency properties and builds a device management selection list;
 * UpdateEntity writes the values back. Every dependency property, and the selection list through
 * its change callback, feeds OnPagePropertyChanged. DataValid checks the name before the base
 * rules and supplies a default not-unique message when the name check gives none.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// A <see cref="ConfigPageViewModel"/> for <see cref="SPCDevice"/> device entities.
    /// </summary>
    public class SPCGeneralConfigPageViewModel : ConfigPageViewModel
    {
        public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register("IsActivated", typeof(bool), typeof(SPCGeneralConfigPageViewModel),
                                                                                                    new UIPropertyMetadata(true, OnPagePropertyChanged));

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(SPCGeneralConfigPageViewModel),
                                                                                             new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

        /// <summary>
        /// Activation of this hardware device.
        /// </summary>
        public bool IsActivated
        {
            get { return (bool)GetValue(IsActivatedProperty); }
            set { SetValue(IsActivatedProperty, value); }
        }

        /// <summary>
        /// Name of the SPC.
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Null until UpdateViewModel runs. UpdateEntity reads its SelectedEntry directly, so
        /// UpdateViewModel must have run first.
        /// </summary>
        private EntitySelectionListViewModel _deviceManagements;
        /// <summary>
        /// List of device managements (<see cref="EntitySelectionViewModel"/>).
        /// </summary>
        public EntitySelectionListViewModel DeviceManagements
        {
            get { return _deviceManagements; }
            private set
            {
                if (Equals(_deviceManagements, value))
                {
                    return;
                }
                _deviceManagements = value;
                RaisePropertyChanged("DeviceManagements");
            }
        }

        /// <summary>
        /// Passes default event args because no dependency property changed; a selection change
        /// thus goes through the same handler as the other properties.
        /// </summary>
        private void OnDeviceManagementsChange()
        {
            OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        public static readonly DependencyProperty PortProperty = DependencyProperty.Register("Port", typeof(int), typeof(SPCGeneralConfigPageViewModel),
                                                                                             new UIPropertyMetadata(0, OnPagePropertyChanged));
        public int Port
        {
            get { return (int)GetValue(PortProperty); }
            set { SetValue(PortProperty, value); }
        }

        public static readonly DependencyProperty SourceIDProperty = DependencyProperty.Register("SourceID", typeof(int), typeof(SPCGeneralConfigPageViewModel),
                                                                                                   new UIPropertyMetadata(0, OnPagePropertyChanged));
        public int SourceID
        {
            get { return (int)GetValue(SourceIDProperty); }
            set { SetValue(SourceIDProperty, value); }
        }

        public static readonly DependencyProperty DestinationIDProperty = DependencyProperty.Register("DestinationID", typeof(int), typeof(SPCGeneralConfigPageViewModel),
                                                                                                      new UIPropertyMetadata(0, OnPagePropertyChanged));
        public int DestinationID
        {
            get { return (int)GetValue(DestinationIDProperty); }
            set { SetValue(DestinationIDProperty, value); }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SPCGeneralConfigPageViewModel()
            : base()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;
            IgnoreModified = false;
        }

        /// <summary>
        /// This function update the view model with information from the entity agent.
        /// </summary>
        /// <param name="entityAgent">Entity agent to use for reading.</param>
        /// <param name="ignoreModified">Mark this invocation as being caused by an update that was not initialized by the user.</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // The base update runs before IgnoreModified is raised, so only the assignments below
            // happen with the flag on.
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            // Requires a layer entity that is an SPCDevice, because the casts below throw
            // InvalidCastException for any other type.
            IsActivated = LayerHeavyweightEntity.Enabled;
            Name = LayerHeavyweightEntity.Name;

            // An REID of 0 or below means no device management. Otherwise the entity is looked up
            // through the installation's own entity agent, not the agent passed in.
            var currentDeviceManagement = (((SPCDevice)LayerHeavyweightEntity).REID > 0) ? InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.GetLightweightEntity(((SPCDevice)LayerHeavyweightEntity).REID) : null;

            
            // The list is built from the passed agent for the layer entity's branch, with
            // DEVICE_MANAGEMENT as the only entity type and OnDeviceManagementsChange as its
            // change callback.
            DeviceManagements = new EntitySelectionListViewModel(entityAgent, LayerLightweightEntity.GetBranchID(), EntitySelectionBranches.CoreServer,
                                                             new List<Base.EntityType>{Base.EntityType.DEVICE_MANAGEMENT},
                                                             dm => false, dm => true, false, OnDeviceManagementsChange, false);
            // Preselects the element with the current ID. With no current device management, the
            // predicate is false for every element.
            DeviceManagements.SelectedEntry = Base.ObservableCollectionExtensions.Find(DeviceManagements.Elements, dm => currentDeviceManagement != null && dm.ID == currentDeviceManagement.ID);

            Port = ((SPCDevice)LayerHeavyweightEntity).LocalPort;
            SourceID = ((SPCDevice)LayerHeavyweightEntity).SourceID;
            DestinationID = ((SPCDevice)LayerHeavyweightEntity).DestinationID;

            IgnoreModified = false;
        }

        /// <summary>
        /// This function updates the entity with information from the view model.
        /// </summary>
        /// <param name="entityAgent">Entity agent to use for updating.</param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            LayerHeavyweightEntity.Enabled = IsActivated;

            LayerHeavyweightEntity.Name = Name;

            // With no selection, REID is written as -1, which UpdateViewModel reads back as none
            // because it only looks up values above 0.
            LightweightEntity deviceManagement = (DeviceManagements.SelectedEntry != null) ? DeviceManagements.SelectedEntry.Entity : null;
            
            ((SPCDevice)LayerHeavyweightEntity).REID = (deviceManagement != null) ? deviceManagement.ID : -1;

            ((SPCDevice)LayerHeavyweightEntity).LocalPort = Port;

            ((SPCDevice)LayerHeavyweightEntity).SourceID = SourceID;
            ((SPCDevice)LayerHeavyweightEntity).DestinationID = DestinationID; 

        }

        /// <summary>
        /// Validates the input of this viewmodel.
        /// </summary>
        /// <returns><b>True</b> when the data is valid</returns>
        public override DataValidResult DataValid()
        {
            var validName = NameValid(Name);

            if (!validName.IsValid)
            {
                string msg;
                // A null or empty message from NameValid is replaced by the not-unique text
                // formatted with the name. Otherwise NameValid's own message is kept.
                var showDefault = (validName.Message == null || validName.Message.Equals(string.Empty));
                var defaultMessage = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                msg = showDefault ? defaultMessage : validName.Message; 
                return new DataValidResult(false, msg);
            }

            return base.DataValid();
        }
    }
}
