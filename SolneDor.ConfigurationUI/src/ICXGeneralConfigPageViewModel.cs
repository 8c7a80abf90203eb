/*
 * Edits the general settings of one device entity: whether it is enabled, its name, a linked
 * device management, the remote host and port, and authentication with its password.
 * UpdateViewModel copies the entity's values into dependency properties and builds the
 * device-management picker. UpdateEntity writes those values back and turns the picked entry into
 * an ID. Every dependency property and the picker's callback lead to the same
 * OnPagePropertyChanged handler, and DataValid checks the name before running the base page's
 * checks.
 */
using System;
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
    public class ICXGeneralConfigPageViewModel : ConfigPageViewModel
    {
        #region dependency properties

        /// <summary>
        /// Each dependency property here registers OnPagePropertyChanged as its change callback, so
        /// an edit from the bound view reaches the page handler; the defaults are true for
        /// IsActivated, empty strings, port 0 and authentication off.
        /// </summary>
        public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register("IsActivated", typeof(bool), typeof(ICXGeneralConfigPageViewModel), new UIPropertyMetadata(true, OnPagePropertyChanged));
        public bool IsActivated
        {
            get
            {
                return (bool)this.GetValue(ICXGeneralConfigPageViewModel.IsActivatedProperty);
            }
            set
            {
                this.SetValue(ICXGeneralConfigPageViewModel.IsActivatedProperty, value);
            }
        }

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(ICXGeneralConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));
        public string Name
        {
            get
            {
                return (string)this.GetValue(ICXGeneralConfigPageViewModel.NameProperty);
            }
            set
            {
                this.SetValue(ICXGeneralConfigPageViewModel.NameProperty, value);
            }
        }

        /// <summary>
        /// This stays null until the first UpdateViewModel call, and each later call replaces it
        /// with a new picker instance.
        /// </summary>
        private EntitySelectionListViewModel _deviceManagements;
        /// <summary>
        /// Gets or sets the list of selected Device Managements.
        /// </summary>
        public EntitySelectionListViewModel DeviceManagements
        {
            get
            {
                return _deviceManagements;
            }
            private set
            {
                // PropertyChanged is raised only when a different instance is assigned;
                // UpdateViewModel always assigns a new one, so it is raised on every call.
                if (!Equals(_deviceManagements, value))
                {
                    _deviceManagements = value;
                    RaisePropertyChanged("DeviceManagements");
                }
            }
        }

        /// <summary>
        /// Given to the picker as its callback, so a change of the chosen device management goes
        /// through the same page handler as the dependency properties. The event arguments are
        /// empty because no dependency property changed.
        /// </summary>
        private void OnDeviceManagementsChange()
        {
            OnPagePropertyChanged(this, new System.Windows.DependencyPropertyChangedEventArgs());
        }

        public static readonly DependencyProperty IntercomHostProperty = DependencyProperty.Register("IntercomHost", typeof(string), typeof(ICXGeneralConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));
        public string IntercomHost
        {
            get
            {
                return (string)this.GetValue(ICXGeneralConfigPageViewModel.IntercomHostProperty);
            }
            set
            {
                this.SetValue(ICXGeneralConfigPageViewModel.IntercomHostProperty, value);
            }
        }

        public static readonly DependencyProperty IntercomPortProperty = DependencyProperty.Register("IntercomPort", typeof(int), typeof(ICXGeneralConfigPageViewModel), new UIPropertyMetadata(0, OnPagePropertyChanged));
        public int IntercomPort
        {
            get
            {
                return (int)this.GetValue(ICXGeneralConfigPageViewModel.IntercomPortProperty);
            }
            set
            {
                this.SetValue(ICXGeneralConfigPageViewModel.IntercomPortProperty, value);
            }
        }

        public static readonly DependencyProperty UseAuthenticationProperty = DependencyProperty.Register("UseAuthentication", typeof(bool), typeof(ICXGeneralConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
        public bool UseAuthentication
        {
            get
            {
                return (bool)this.GetValue(ICXGeneralConfigPageViewModel.UseAuthenticationProperty);
            }
            set
            {
                this.SetValue(ICXGeneralConfigPageViewModel.UseAuthenticationProperty, value);
            }
        }

        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(ICXGeneralConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));
        public string Password
        {
            get
            {
                return (string)this.GetValue(ICXGeneralConfigPageViewModel.PasswordProperty);
            }
            set
            {
                this.SetValue(ICXGeneralConfigPageViewModel.PasswordProperty, value);
            }
        }
        #endregion

        #region constructors
        /// <summary>
        /// The caption is assigned while IgnoreModified is raised, and the flag is lowered right
        /// after.
        /// </summary>
        public ICXGeneralConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;
            IgnoreModified = false;
        }
        #endregion

        #region public methods

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // The base call must run first, because everything below reads LayerHeavyweightEntity
            // and LayerLightweightEntity.
            base.UpdateViewModel(entityAgent, ignoreModified);

            // The flag stays raised until the end of the method, so every assignment below runs
            // its change callback while it is set.
            IgnoreModified = true;

            // The cast throws InvalidCastException for another entity type, before any property is
            // touched.
            SchneiderDevice school = (SchneiderDevice)this.LayerHeavyweightEntity;

            IsActivated = this.LayerHeavyweightEntity.Enabled;
            Name = this.LayerHeavyweightEntity.Name;
            // Only a positive REID is looked up, in the entity agent of the entity's own
            // installation. A REID of 0, or the -1 that UpdateEntity stores when nothing is
            // picked, gives null; for example, REID 0 skips the lookup and leaves the picker
            // without a selection.
            LightweightEntity deviceManagement = school.REID > 0 ? InstallationManager.GetInstance().GetInstallation(this.LayerHeavyweightEntity.InstallationID).EntityAgent.GetLightweightEntity(school.REID) : null;
            // The picker lists DEVICE_MANAGEMENT entities for this entity's branch. The two
            // lambdas return a constant false and a constant true, and OnDeviceManagementsChange
            // is its change callback.
            DeviceManagements = new EntitySelectionListViewModel(entityAgent, this.LayerLightweightEntity.GetBranchID(), EntitySelectionBranches.OtherBranch, new List<Base.EntityType> { Base.EntityType.DEVICE_MANAGEMENT }, (dm) => { return false; }, (dm) => { return true; }, false, OnDeviceManagementsChange, false);
            // List.Find returns null when nothing matches, and the predicate is always false while
            // deviceManagement is null, so an unset or unknown REID leaves no selection.
            DeviceManagements.SelectedEntry = DeviceManagements.Elements.Find(delegate(EntitySelectionViewModel dm) { return (deviceManagement != null && dm.ID == deviceManagement.ID); });
            
            IntercomHost = school.RemoteHost;
            IntercomPort = school.RemotePort;
            UseAuthentication = school.UseAuthentication;
            Password = school.Password;

            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            SchneiderDevice school = (SchneiderDevice)this.LayerHeavyweightEntity;

            this.LayerHeavyweightEntity.Enabled = IsActivated;
            this.LayerHeavyweightEntity.Name = Name;
            // With no selection, -1 is stored, which the REID > 0 check in UpdateViewModel reads
            // back as no selection.
            LightweightEntity dmLightweight = DeviceManagements.SelectedEntry != null ? DeviceManagements.SelectedEntry.Entity : null;
            school.REID = dmLightweight != null ? dmLightweight.ID : -1;

            school.RemoteHost = IntercomHost;
            school.RemotePort = IntercomPort;
            school.UseAuthentication = UseAuthentication;
            school.Password = Password;
        }

        public override DataValidResult DataValid()
        {
            // A failed name check returns at once, so the base checks run only when the name is
            // valid.
            DataValidResult res = NameValid(Name);
            if (!res.IsValid)
            {
                // A failed result with a null or empty message gets the default message formatted
                // with the current Name; a result that has text keeps its own message.
                bool empty = (res.Message == null || res.Message.Equals(String.Empty));
                string defaultString = String.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                string message = empty ? defaultString : res.Message;
                return new DataValidResult(false, message);
            }

            return base.DataValid();
        }

        #endregion
    }
}
