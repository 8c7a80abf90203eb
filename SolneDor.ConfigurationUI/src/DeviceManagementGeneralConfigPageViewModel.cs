/*
 * Edits the general settings of a camera management entity: name, failover reliability engine,
 * mirrored recording, live media storage, maximum stored data age and thresholds, plus the data
 * aging time kept on the multimedia database. UpdateViewModel fills the bindable properties and
 * choice lists from the layer's entities and the current license while IgnoreModified is set.
 * UpdateEntity copies the values back into the same entity objects. Edits reach the page's
 * modified notification through OnPagePropertyChanged, the Thresholds PropertyChanged handler, the
 * failover selection callback and the MirroredRecording setter. DataValid checks the name before
 * running the base validation.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.License;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Contains the data for the General Configuration Page of a Device Manager.
    /// </summary>
    public class DeviceManagementGeneralConfigPageViewModel : DeviceManagementConfigPageViewModel
    {
        #region Constructor.

        public DeviceManagementGeneralConfigPageViewModel()
            : base()
        {
            // ShouldLocate is set back to true after the base constructor set it to false. The
            // remaining setup is bracketed by IgnoreModified.
            ShouldLocate = true;

            this.IgnoreModified = true;

            this.PageCaption = Resource1.Common_General;

            // The first delegate ignores the entity it receives and calls
            // AvailableFailoverREsModified; the second does nothing.
            this.AvailableFailoverREs = new GenericListViewModel<LightweightEntity>(entity => this.AvailableFailoverREsModified(), () => { });

            this.Thresholds = new DeviceManagementThresholdsViewModel();
            // Any property change on the thresholds object reports the page as modified.
            this.Thresholds.PropertyChanged += this.Modified;

            IgnoreModified = false;
        }

        /// <summary>
        /// Mirrored recording becomes possible only when the selected engine is a real one rather
        /// than the placeholder with ID -1 and the license allows at least one mirrored recording
        /// server. Otherwise both flags are cleared, and clearing MirroredRecording raises Modified
        /// on its own before the explicit call below.
        /// </summary>
        private void AvailableFailoverREsModified()
        {
            // Failover selected and license for "Real Time Mirroring Recording" available
            if (this.AvailableFailoverREs.SelectedItem.ID != -1L && InstallationManager.GetInstance().GetInstallation(this.LayerLightweightEntity.InstallationID).LicenseAgent.CurrentLicense.NumberOfMirroredRecordingServers > 0)
            {
                this.CanMirroredRecording = true;
            }                       
            else
            {
                this.CanMirroredRecording = false;
                this.MirroredRecording = false;
            }

            // inform listeners that something altered in this config page
            Modified(this, new EventArgs());
        }

        #endregion

        #region Public Members
        /// <summary>
        /// Name (see <see cref="Name" />).
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name",
                                                                                             typeof(string),
                                                                                             typeof(
                                                                                                 DeviceManagementGeneralConfigPageViewModel),
                                                                                             new UIPropertyMetadata(
                                                                                                 string.Empty,
                                                                                                 OnPagePropertyChanged));

        /// <summary>
        /// Data aging time (see <see cref="DataAgingTime" />).
        /// </summary>
        public static readonly DependencyProperty DataAgingTimeProperty = DependencyProperty.Register("DataAgingTime",
                                                                                                    typeof(DateTime),
                                                                                                    typeof(
                                                                                                        DeviceManagementGeneralConfigPageViewModel),
                                                                                                    new UIPropertyMetadata(
                                                                                                        OnPagePropertyChanged));

        /// <summary>
        /// Store Live Access.
        /// </summary>
        public static readonly DependencyProperty StoreMediaLiveAccessProperty = DependencyProperty.Register("StoreMediaLiveAccess",
                                                                                             typeof(bool),
                                                                                             typeof(
                                                                                                 DeviceManagementGeneralConfigPageViewModel),
                                                                                             new UIPropertyMetadata(false,
                                                                                                 OnPagePropertyChanged));

        /// <summary>
        /// Maximum Age of Media-Data which will be stored
        /// </summary>
        public static readonly DependencyProperty MaxStoredDataAgeProperty = DependencyProperty.Register("MaxStoredDataAge",
            typeof(long),
            typeof(
                DeviceManagementGeneralConfigPageViewModel),
            new UIPropertyMetadata(0L,
                OnPagePropertyChanged));

        /// <summary>
        /// Failover enabled.
        /// </summary>
        public static readonly DependencyProperty FailoverAvailableProperty = DependencyProperty.Register("FailoverAvailable",
                                                                                             typeof(bool),
                                                                                             typeof(
                                                                                                 DeviceManagementGeneralConfigPageViewModel),
                                                                                             new UIPropertyMetadata(
                                                                                                 true));

        /// <summary>
        /// Data aging enabled.
        /// </summary>
        public static readonly DependencyProperty DataAgingAvailableProperty = DependencyProperty.Register(
            "DataAgingAvailable", typeof (bool), typeof (DeviceManagementGeneralConfigPageViewModel),
            new UIPropertyMetadata(true));


        /// <summary>
        /// Name.
        /// </summary>
        public string Name
        {
            get { return (string) GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Data aging time.
        /// </summary>
        public DateTime DataAgingTime
        {
            // Only the time of day of this value is written back in UpdateEntity; the date part is
            // dropped.
            get { return (DateTime) GetValue(DataAgingTimeProperty); }
            set { SetValue(DataAgingTimeProperty, value); }
        }

        /// <summary>
        /// Store Live Access.
        /// </summary>
        public bool StoreMediaLiveAccess
        {
            get { return (bool) GetValue(StoreMediaLiveAccessProperty); }
            set { SetValue(StoreMediaLiveAccessProperty, value); }
        }

        private ObservableCollection<Tuple<Int64, String>> _availableMaxStoredDataAge;
        /// <summary>
        /// Available maximum data ages
        /// </summary>
        public ObservableCollection<Tuple<Int64, String>> AvailableMaxStoredDataAge
        {
            get
            {
                return this._availableMaxStoredDataAge;
            }
            private set
            {
                // UpdateViewModel builds a new collection each time, and ObservableCollection
                // compares by reference, so each rebuild raises the change notification.
                if (Equals(this._availableMaxStoredDataAge, value))
                {
                    return;
                }

                this._availableMaxStoredDataAge = value;
                this.RaisePropertyChanged("AvailableMaxStoredDataAge");
            }
        }

        public Int64 MaxStoredDataAge
        {
            // Holds milliseconds, matching the values offered in AvailableMaxStoredDataAge. Its
            // dependency property default is 0L because WPF requires the default to match the
            // registered long type.
            get { return (Int64)GetValue(MaxStoredDataAgeProperty); }
            set { SetValue(MaxStoredDataAgeProperty, value); }
        }

        /// <summary>
        /// Failover (see <see cref="FailoverAvailable" />) availability.
        /// </summary>
        public bool FailoverAvailable
        {
            // FailoverAvailable and DataAgingAvailable are registered without
            // OnPagePropertyChanged, so setting them from the license bypasses the page change
            // callback.
            get { return (bool) GetValue(FailoverAvailableProperty); }
            set { SetValue(FailoverAvailableProperty, value); }
        }

        /// <summary>
        /// Data aging (see <see cref="DataAgingTime" />) availability.
        /// </summary>
        public bool DataAgingAvailable
        {
            get { return (bool) GetValue(DataAgingAvailableProperty); }
            set { SetValue(DataAgingAvailableProperty, value); }
        }

        /// <summary>
        /// Lists reliability engines in the camera management entity's branch, led by a placeholder
        /// entry with ID -1 for no failover.
        /// </summary>
        public GenericListViewModel<LightweightEntity> AvailableFailoverREs { get; private set; }

        public DeviceManagementThresholdsViewModel Thresholds { get; set; }

        /// <summary>
        /// Can this DM be a Mirrored Recording DM
        /// </summary>
        private bool _canMirroredRecording;
        public bool CanMirroredRecording
        {
            get
            {
                return _canMirroredRecording;
            }
            set
            {
                _canMirroredRecording = value;
                // Unlike MirroredRecording, changing this flag does not raise Modified.
                this.OnPropertyChanged(false, "CanMirroredRecording");
            }
        }

        /// <summary>
        /// Is this a mirrored Recording DM
        /// </summary>
        private bool _mirroredRecording;
        public bool MirroredRecording
        {
            get
            {
                return _mirroredRecording;
            }
            set
            {
                _mirroredRecording = value;
                this.OnPropertyChanged(false, "MirroredRecording");
                // Modified is raised on every set, including a set that keeps the same value.
                this.Modified(this, new System.EventArgs());
            }
        }
        #endregion

        #region Methods
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // IgnoreModified is set only after the base update and cleared again at the end, so
            // every assignment below runs with it set.
            base.UpdateViewModel(entityAgent, ignoreModified);
            this.IgnoreModified = true;

            var availableFailoverREs = EntityAgent.GetLightweightEntitiesByTypeInBranch(EntityType.ReliabilityEngine, CMLightweightEntity.GetBranchID());
            // The placeholder's ID of -1 is also what UpdateEntity stores when nothing is
            // selected, so a saved FailoverID of -1 selects this entry again.
            availableFailoverREs.Insert(0, new LightweightEntity(CMLightweightEntity.InstallationID, -1L, Resource1.Configuration_DeviceManagement_NoFailoverServer, EntityType.ReliabilityEngine, -1L, true, 0));  // Add empty entry.

            // remove current RE from Failover DM list, remove event if there is a problem (e.g. no rights)
            availableFailoverREs.RemoveAll(entity => entity.ID == this.CMLightweightEntity.ID);

            this.AvailableFailoverREs.Elements.ClearAndAddRange(availableFailoverREs);

            // select  unsaved failover
            var failover = availableFailoverREs.Find(entity => entity.ID == this.CMHeavyweightEntity.FailoverID);
            // Find yields null when FailoverID is not in the list, for example an engine outside
            // this branch. That leaves nothing selected, and UpdateEntity then saves -1.
            this.AvailableFailoverREs.SelectedItem = failover;
            
            License license = InstallationManager.GetInstance().GetInstallation(this.LayerLightweightEntity.InstallationID).LicenseAgent.CurrentLicense;
            
            // A missing license disables both failover and data aging.
            this.FailoverAvailable = license != null && license.EnableRedundantRecording;
            DataAgingAvailable = license != null && license.EnableDataAging;


            this.AvailableMaxStoredDataAge =
                new ObservableCollection<Tuple<long, string>>();
            // Values are milliseconds, and each product starts with 1L so it is computed in long.
            // One hour is 3,600,000 and one day is 86,400,000. Thirty days, 2,592,000,000, is
            // already past the int maximum of 2,147,483,647.
            this.AvailableMaxStoredDataAge.Add(new Tuple<Int64, String>(1L * 60L * 60L * 1000, string.Format(Resource1.Configuration_DeviceManagement_MaxStoredDataAge_Hours, 1)));
            this.AvailableMaxStoredDataAge.Add(new Tuple<Int64, String>(1L * 24L * 60L * 60L * 1000L, string.Format(Resource1.Configuration_DeviceManagement_MaxStoredDataAge_Days, 1)));
            this.AvailableMaxStoredDataAge.Add(new Tuple<Int64, String>(1L * 24L * 60L * 60L * 1000 * 7L, string.Format(Resource1.Configuration_DeviceManagement_MaxStoredDataAge_Days, 7)));
            this.AvailableMaxStoredDataAge.Add(new Tuple<Int64, String>(1L * 24L * 60L * 60L * 1000 * 14L, string.Format(Resource1.Configuration_DeviceManagement_MaxStoredDataAge_Days, 14)));
            // A month counts as 30 days and a year as 365 days. Eighteen months is 540 days, or
            // 46,656,000,000, which falls between one year at 31,536,000,000 and two years at
            // 63,072,000,000, so the list stays in ascending order.
            this.AvailableMaxStoredDataAge.Add(new Tuple<Int64, String>(1L * 24L * 60L * 60L * 1000 * 30L, string.Format(Resource1.Configuration_DeviceManagement_MaxStoredDataAge_Months, 1)));
            this.AvailableMaxStoredDataAge.Add(new Tuple<Int64, String>(1L * 24L * 60L * 60L * 1000 * 30L * 2L, string.Format(Resource1.Configuration_DeviceManagement_MaxStoredDataAge_Months, 2)));
            this.AvailableMaxStoredDataAge.Add(new Tuple<Int64, String>(1L * 24L * 60L * 60L * 1000 * 30L * 3L, string.Format(Resource1.Configuration_DeviceManagement_MaxStoredDataAge_Months, 3)));
            this.AvailableMaxStoredDataAge.Add(new Tuple<Int64, String>(1L * 24L * 60L * 60L * 1000 * 30L * 6L, string.Format(Resource1.Configuration_DeviceManagement_MaxStoredDataAge_Months, 6)));
            this.AvailableMaxStoredDataAge.Add(new Tuple<Int64, String>(1L * 24L * 60L * 60L * 1000 * 365L, string.Format(Resource1.Configuration_DeviceManagement_MaxStoredDataAge_Years, 1)));
            this.AvailableMaxStoredDataAge.Add(new Tuple<Int64, String>(1L * 24L * 60L * 60L * 1000 * 30L * 18L, string.Format(Resource1.Configuration_DeviceManagement_MaxStoredDataAge_Months, 18)));
            this.AvailableMaxStoredDataAge.Add(new Tuple<Int64, String>(1L * 24L * 60L * 60L * 1000 * 365L * 2L, string.Format(Resource1.Configuration_DeviceManagement_MaxStoredDataAge_Years, 2)));

            this.Name = ((HeavyweightEntity)CMHeavyweightEntity).Name;
            this.StoreMediaLiveAccess = CMHeavyweightEntity.StoreMediaLiveAccess;
            this.MaxStoredDataAge = CMHeavyweightEntity.MaxStoredDataAge;

            // Hack: DataAging is stored relative to today's date, so it changed daily!
            if (this.MDBHeavyweightEntity != null)
            {
                // Without a database the time falls back to LongToDateTime(0), and UpdateEntity
                // then has no database to write it to.
                this.DataAgingTime = TimeConversion.LongToDateTimeUTC(this.MDBHeavyweightEntity.DataAgingTime);
            }
            else
            {
                this.DataAgingTime = TimeConversion.LongToDateTime(0);
            }

            // Thresholds
            Thresholds.UpdateViewModel(CMHeavyweightEntity);
            // Resetting ValuesChanged after loading leaves only later edits flagged.
            Thresholds.ValuesChanged = false;

            MirroredRecording = CMHeavyweightEntity.RedundantRecording;
            
            // ignore unsaved changes
            if (MirroredRecording)
            {
                // A loaded entity that already has mirrored recording keeps the option enabled,
                // even if the current failover selection or license would not allow it.
                CanMirroredRecording = true;
            }

            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            if (this.AvailableFailoverREs.SelectedItem != null)
            {
                // No selection is stored as -1, the placeholder's ID, so picking the placeholder
                // and having no selection save the same value.
                CMHeavyweightEntity.FailoverID = this.AvailableFailoverREs.SelectedItem.ID;
            }
            else
            {
                CMHeavyweightEntity.FailoverID = -1L;
            }

            ((HeavyweightEntity)CMHeavyweightEntity).Name = Name;
            CMHeavyweightEntity.StoreMediaLiveAccess = StoreMediaLiveAccess;
            CMHeavyweightEntity.MaxStoredDataAge = MaxStoredDataAge;
            CMHeavyweightEntity.RedundantRecording = MirroredRecording;

            // Only the time of day is stored, as milliseconds since midnight; for example, 02:30
            // becomes 9,000,000.
            if(MDBHeavyweightEntity != null)
                MDBHeavyweightEntity.DataAgingTime = (long)DataAgingTime.TimeOfDay.TotalMilliseconds;

            //Thresholds
            if (CMHeavyweightEntity.Thresholds == null)
            {
                // The thresholds object is created when missing, before the entity is handed to
                // Thresholds.UpdateEntity.
                CMHeavyweightEntity.Thresholds = new DeviceManagementThresholds();
            }

            Thresholds.UpdateEntity(CMHeavyweightEntity);
            Thresholds.ValuesChanged = false;
        }

        /// <summary>
        /// See <see cref="ConfigPageViewModel.DataValid" />.
        /// </summary>
        /// <returns></returns>
        public override DataValidResult DataValid()
        {
            // The name is checked first, and a failure returns without running the base
            // validation.
            DataValidResult nameValid = NameValid(Name);

            if (nameValid.IsValid == false)
            {
                // A null or empty message from NameValid is replaced by the not-unique text
                // formatted with the name; a non-empty message is shown as it is.
                bool isMessageEmpty = nameValid.Message == null || nameValid.Message.Equals(string.Empty);
                string message = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                string showMessage = isMessageEmpty ? message : nameValid.Message;
                return new DataValidResult(false, showMessage);
            }

            return base.DataValid();
        }

        #endregion
    }
}
