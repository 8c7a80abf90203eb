/*
 * Edits the general settings of an ATS device entity: its enabled state, its name, the device
 * entry stored as REID, OHPort and CentralID. UpdateViewModel copies the entity's values into the
 * page properties and builds the selection list. UpdateEntity writes the values back onto the same
 * entity. DataValid checks the name before handing over to the base page. Each dependency property
 * reports changes through OnPagePropertyChanged, and the list reports through
 * OnDeviceManagementsChange.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.TextResources;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    public class ATSGeneralConfigPageViewModel : ConfigPageViewModel
    {
        #region Dependency properties
        public bool IsActivated
        {
            get { return (bool)base.GetValue(IsActivatedProperty); }
            set { base.SetValue(IsActivatedProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so a page that has not been loaded shows the device as activated. Like
        /// the other page properties, any change goes through the shared OnPagePropertyChanged
        /// callback.
        /// </summary>
        public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register(
            "IsActivated",
            typeof(bool),
            typeof(ATSGeneralConfigPageViewModel),
            new UIPropertyMetadata(true, OnPagePropertyChanged));

        public string Name
        {
            get { return (string)base.GetValue(NameProperty); }
            set { base.SetValue(NameProperty, value); }
        }

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(
            "Name",
            typeof(string),
            typeof(ATSGeneralConfigPageViewModel),
            new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));
        private EntitySelectionListViewModel _deviceManagements;
        /// <summary>
        /// This is a plain CLR property rather than a dependency property. A new list view model
        /// reaches bindings only through RaisePropertyChanged, and assigning the same instance
        /// again raises nothing.
        /// </summary>
        public EntitySelectionListViewModel DeviceManagements
        {
            get
            {
                return _deviceManagements;
            }
            private set
            {
                if (object.Equals(_deviceManagements, value))
                    return;

                _deviceManagements = value;
                this.RaisePropertyChanged("DeviceManagements");
            }
        }
        /// <summary>
        /// Passed to the list view model as its callback, so the list's notifications reach the
        /// same OnPagePropertyChanged path as the dependency properties.
        /// </summary>
        private void OnDeviceManagementsChange()
        {
            OnPagePropertyChanged(this);
        }
        public int OHPort
        {
            get { return (int)base.GetValue(OHPortProperty); }
            set { base.SetValue(OHPortProperty, value); }
        }

        public static readonly DependencyProperty OHPortProperty = DependencyProperty.Register(
            "OHPort",
            typeof(int),
            typeof(ATSGeneralConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public int CentralID
        {
            get { return (int)base.GetValue(CentralIDProperty); }
            set { base.SetValue(CentralIDProperty, value); }
        }

        public static readonly DependencyProperty CentralIDProperty = DependencyProperty.Register(
            "CentralID",
            typeof(int),
            typeof(ATSGeneralConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        #endregion

        #region Construction
        public ATSGeneralConfigPageViewModel()
        {
            this.IgnoreModified = true;
            this.PageCaption = Resource1.Common_General;
            this.IgnoreModified = false;
        }
        #endregion

        #region ConfigPageViewModel members
        /// <summary>
        /// The base call comes first, and every value below is read from base properties after it.
        /// The ATSDevice casts require the layer entity to be an ATSDevice; any other type throws
        /// InvalidCastException.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            this.IgnoreModified = true;
            this.IsActivated = base.LayerHeavyweightEntity.Enabled;
            this.Name = base.LayerHeavyweightEntity.Name;

            // The entry is looked up only when REID is positive, through the entity agent of the
            // device's own installation rather than through the entityAgent argument. A REID of 0
            // or -1 leaves cm null.
            LightweightEntity cm = ((ATSDevice)base.LayerHeavyweightEntity).REID > 0 ? InstallationManager.GetInstance().GetInstallation(base.LayerHeavyweightEntity.InstallationID).EntityAgent.GetLightweightEntity(((ATSDevice)base.LayerHeavyweightEntity).REID) : null;
            // The list is built for this entity's branch ID with
            // EntitySelectionBranches.Distributed and only the DeviceEntityATS type. The two
            // filter lambdas are constant false and constant true.
            DeviceManagements = new EntitySelectionListViewModel(entityAgent,
                base.LayerLightweightEntity.GetBranchID(),
                EntitySelectionBranches.Distributed,
                new System.Collections.Generic.List<EntityType> { EntityType.DeviceEntityATS },
                dm => false,
                dm => true, false, OnDeviceManagementsChange);
            // When cm is null the predicate is false for every element, so no entry matches.
            // Otherwise the element with the same ID is chosen. Example: REID 0 gives a null cm,
            // so nothing is selected, and a later UpdateEntity stores -1.
            DeviceManagements.SelectedEntry = DeviceManagements.Elements.Find(dm => cm != null && dm.ID == cm.ID);
            
            this.OHPort = ((ATSDevice)base.LayerHeavyweightEntity).OHPort;
            this.CentralID = ((ATSDevice)base.LayerHeavyweightEntity).CentralID;
            this.IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.LayerHeavyweightEntity.Enabled = this.IsActivated;
            base.LayerHeavyweightEntity.Name = this.Name;

            // With no selection REID becomes -1, and UpdateViewModel treats that like any other
            // value that is not above zero.
            LightweightEntity cm = this.DeviceManagements.SelectedEntry != null ? this.DeviceManagements.SelectedEntry.Entity : null;
            ((ATSDevice)base.LayerHeavyweightEntity).REID = cm != null ? cm.ID : -1;
            ((ATSDevice)base.LayerHeavyweightEntity).OHPort = this.OHPort;
            ((ATSDevice)base.LayerHeavyweightEntity).CentralID = this.CentralID;
        }

        public override DataValidResult DataValid()
        {
            // A failing name check returns before base.DataValid runs. A null or empty message
            // from NameValid is replaced by the not-unique text formatted with the current name.
            // Example: an empty message for the name "Gate" gives the default text with "Gate"
            // inserted.
            DataValidResult valid = this.NameValid(this.Name);
            if (!valid.IsValid)
            {
                bool msgEmpty = valid.Message == null ||
                    valid.Message.Equals(string.Empty);
                string defaultMsg = string.Format(Resource1.AddEntityNameNotUniqueDefault, this.Name);
                string msg = msgEmpty ? defaultMsg : valid.Message;
                return new DataValidResult(false, msg);
            }

            return base.DataValid();
        }
        #endregion
    }
}
