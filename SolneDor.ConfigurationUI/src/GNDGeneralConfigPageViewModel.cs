/*
 * A configuration page view model that edits the general settings of an entity: its activation
 * flag, name, allowed IP addresses and an assigned device management. UpdateViewModel copies the
 * values from LayerHeavyweightEntity into the bound properties and rebuilds the device-management
 * selection list. UpdateEntity writes them back. DataValid gates saving on the name check before
 * deferring to the base class. Bulk assignments in the constructor and in UpdateViewModel are
 * wrapped by setting IgnoreModified to true and then back to false.
 */
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.TextResources;
using System.Collections.Generic;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    public class GNDGeneralConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// Backing field for the selection list, replaced with a new instance on every
        /// UpdateViewModel call.
        /// </summary>
        private EntitySelectionListViewModel _deviceManagements;

        public bool IsActivated
        {
            get { return (bool)GetValue(IsActivatedProperty); }
            set { SetValue(IsActivatedProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string AllowedIPAddresses
        {
            get { return (string)GetValue(AllowedIPAddressesProperty); }
            set { SetValue(AllowedIPAddressesProperty, value); }
        }

        public EntitySelectionListViewModel DeviceManagements
        {
            get { return _deviceManagements; }
            private set
            {
                // Skips the change notification when the new list equals the current one.
                if (Equals(_deviceManagements, value)) return;
                _deviceManagements = value;
                RaisePropertyChanged("DeviceManagements");
            }
        }

        /// <summary>
        /// Passed to the selection list as its change callback, so a new selection goes through the
        /// same handler as the dependency properties. Default event args are used because no
        /// dependency property changed.
        /// </summary>
        private void OnDeviceManagementsChange()
        {
            OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        public GNDGeneralConfigPageViewModel()
        {
            // The caption is assigned while IgnoreModified is true.
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;
            IgnoreModified = false;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            // Stays true until the end of the method, so an exception thrown here leaves it set.
            IgnoreModified = true;

            IsActivated = LayerHeavyweightEntity.Enabled;
            Name = LayerHeavyweightEntity.Name;
            AllowedIPAddresses = ((GNDEntity)LayerHeavyweightEntity).AllowedIPAddresses;

            // Only a positive REID is looked up, through the entity agent of the entity's
            // installation. A REID of 0 or -1 gives null.
            LightweightEntity currentDM = ((DeviceEntity)LayerHeavyweightEntity).REID > 0
                ? InstallationManager.GetInstance()
                  .GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.GetLightweightEntity(((DeviceEntity)LayerHeavyweightEntity).REID)
                : null;
            // The list offers only DeviceManagement entities from the main branch of this entity's
            // branch.
            DeviceManagements = new EntitySelectionListViewModel(entityAgent, LayerLightweightEntity.GetBranchID(),
                                    EntitySelectionBranches.MainBranch,
                                    new List<EntityType>() { EntityType.DeviceManagement },
                                    dm => false, dm => true, false, OnDeviceManagementsChange, false);
            // Find yields null when currentDM is null or no element matches, which leaves nothing
            // selected.
            DeviceManagements.SelectedEntry = DeviceManagements.Elements.Find(dm => currentDM != null && dm.ID == currentDM.ID);
            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            LayerHeavyweightEntity.Enabled = IsActivated;
            LayerHeavyweightEntity.Name = Name;
            ((GNDEntity)LayerHeavyweightEntity).AllowedIPAddresses = AllowedIPAddresses;
            // With no selection, REID becomes -1, which the REID > 0 test in UpdateViewModel reads
            // back as no device management.
            LightweightEntity REIDEntity = DeviceManagements.SelectedEntry != null ? DeviceManagements.SelectedEntry.Entity : null;
            ((DeviceEntity)LayerHeavyweightEntity).REID = REIDEntity != null ? REIDEntity.ID : -1;
        }

        public override DataValidResult DataValid()
        {
            DataValidResult isNameValid = NameValid(Name);
            if (!isNameValid.IsValid)
            {
                // A null or empty message from NameValid falls back to the formatted not-unique
                // text containing Name.
                bool messageEmpty = isNameValid.Message == null || isNameValid.Message.Equals(string.Empty);
                string defaultMessage = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                string caption = messageEmpty ? defaultMessage : isNameValid.Message;
                return new DataValidResult(false, caption);
            }
            // Base validation runs only after the name has passed.
            return base.DataValid();
        }

        /// <summary>
        /// Defaults to true. All three properties report changes through OnPagePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register("IsActivated", typeof(bool), typeof(GNDGeneralConfigPageViewModel),
                                                        new UIPropertyMetadata(true, OnPagePropertyChanged));
        /// <summary>
        /// Defaults to an empty string, as does AllowedIPAddresses.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(GNDGeneralConfigPageViewModel),
                                                         new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));
        public static readonly DependencyProperty AllowedIPAddressesProperty = DependencyProperty.Register("AllowedIPAddresses", typeof(string), typeof(GNDGeneralConfigPageViewModel),
                                                         new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));
    }
}
